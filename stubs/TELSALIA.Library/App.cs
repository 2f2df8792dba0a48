// Stands in for the maker's TELSALIA.Library: the app, its kernel and paged collections.
using System;
using System.Collections.Generic;

namespace TELSALIA.Library
{
    /// <summary>
    /// The running app, set by the app itself before its controllers run.
    /// </summary>
    public static class App
    {
        public static Interfaces.IApp Current { get; set; }
    }
}

namespace TELSALIA.Library.Interfaces
{
    public interface IApp
    {
        Xamarin.Forms.Page MainPage { get; set; }
        IKernel Kernel { get; set; }
    }

    /// <summary>
    /// Resolves services without tying callers to a container.
    /// </summary>
    public interface IKernel
    {
        T Get<T>();
        T TryGet<T>();
        object TryGet(Type t);
        T Get<T>(string name, Dictionary<string, object> parameters);
        T Get<T>(Dictionary<string, object> parameters);
    }
}
