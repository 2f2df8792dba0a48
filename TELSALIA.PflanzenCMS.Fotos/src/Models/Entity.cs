namespace TELSALIA.PflanzenCMS.Fotos.Models
{
    /// <summary>
    /// A record kept on the device, known by its Id.
    /// </summary>
    public class Entity
    {
        public long Id { get; set; }
    }
}
