/*
 * Holds the state of a login screen: username and password, an optional endpoint with its
 * NeedEndpoint flag, a token, and member, user and logo details. The four commands start null, and
 * the constructor sets nothing, so they must be assigned from outside before a view binds to them.
 * Each string, number and flag is stored in its backing field through SetProperty.
 */
using TELSALIA.Core.Forms;
using TELSALIA.Core.Forms.ViewModels;
using TELSALIA.Data.CMS.Models;
using TELSALIA.PflanzenCMS.Fotos.Args;
using System.Windows.Input;
using SELTARIX.Locale;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class AccountLoginViewModel : BaseViewModel<AccountLoginViewModel>
  {
    public AccountLoginViewModel()
    {
     
    }

    public ICommand AboutCommand { get; set; }
    public ICommand PasswordForgottenCommand { get; set; }
    public ICommand RegisterCommand { get; set; }
    public ICommand LoginCommand { get; set; }

    /// <summary>
    /// Account is a plain auto-property and does not go through SetProperty, unlike the data
    /// properties below.
    /// </summary>
    public AccountInfo Account { get; set; }
    private string username = null;
    public string Username
    {
      get { return username; }
      set { SetProperty(ref username, value); }
    }
    private string password = null;
    public string Password
    {
      get { return password; }
      set { SetProperty(ref password, value); }
    }
    private string endpoint = null;
    public string Endpoint
    {
      get { return endpoint; }
      set {SetProperty(ref endpoint, value); }
    }
    private string token = null;
    public string Token
    {
      get { return token; }
      set { SetProperty(ref token, value); }
    }
    private bool needEndpoint = false;
    public bool NeedEndpoint
    {
      get { return needEndpoint; }
      set { SetProperty(ref needEndpoint, value); }
    }
    private long memberID = 0;
    public long MemberID
    {
      get { return memberID; }
      set { SetProperty(ref memberID, value); }
    }
    /// <summary>
    /// Nullable, yet it starts at 0, so a fresh instance reports LogoID 0 rather than null until a
    /// value is assigned.
    /// </summary>
    private long? logoID = 0;
    public long? LogoID
    {
      get { return logoID; }
      set { SetProperty(ref logoID, value); }
    }
    private string logoUrl = null;
    public string LogoUrl
    {
      get { return logoUrl; }
      set { SetProperty(ref logoUrl, value); }
    }
    private long userID = 0;
    public long UserID
    {
      get { return userID; }
      set { SetProperty(ref userID, value); }
    }
    private string member = null;
    public string Member
    {

      get { return member; }
      set { SetProperty(ref member, value); }
    }
    private string user = null;
    public string User
    {

      get { return user; }
      set { SetProperty(ref user, value); }
    }

    /// <summary>
    /// Args is also a plain auto-property, holding the LoginArgs that the caller supplies.
    /// </summary>
    public LoginArgs Args { get; set; }
  }
}
