/*
 * Adapts a Ninject kernel to the library's own IKernel interface, so callers resolve services
 * without referring to Ninject, and lets IApp read and set the application's MainPage. Every call
 * goes straight to the wrapped kernel. The dictionary overloads first turn each entry into a
 * Ninject constructor argument.
 */
using TELSALIA.Core.Forms.Controllers;
using TELSALIA.Core.Forms.Controls;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library;
using TELSALIA.Library.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Args;
using TELSALIA.PflanzenCMS.Fotos.Controllers;
using TELSALIA.PflanzenCMS.Fotos.Services;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Ninject;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos
{
	public partial class App : Application, IApp
	{
		Page IApp.MainPage { get => this.MainPage; set => this.MainPage = value; }
		public class NinjectKernel : TELSALIA.Library.Interfaces.IKernel
		{
			protected Ninject.IKernel kernel = null;
			public NinjectKernel(Ninject.IKernel kernel)
			{
				this.kernel = kernel;
			}
			public T Get<T>()
			{
				return this.kernel.Get<T>();
			}
			/// <summary>
			/// Unlike Get, Ninject's TryGet returns null instead of throwing when the type cannot
			/// be resolved.
			/// </summary>
			public T TryGet<T>()
			{
				return this.kernel.TryGet<T>();
			}
			public object TryGet(Type t)
			{
				return this.kernel.TryGet(t);
			}
			/// <summary>
			/// The name picks a named binding. Each entry fills the constructor parameter of the
			/// same name, so {"id", 5} passes 5 to a parameter called id.
			/// </summary>
			public T Get<T>(string name, Dictionary<string, object> parameters)
			{
				List<Ninject.Parameters.IParameter> ps = new List<Ninject.Parameters.IParameter>();
				foreach (var p in parameters)
					ps.Add(new Ninject.Parameters.ConstructorArgument(p.Key, p.Value));
				return this.kernel.Get<T>(name, ps.ToArray());
			}
			public T Get<T>(Dictionary<string, object> parameters)
			{
				List<Ninject.Parameters.IParameter> ps = new List<Ninject.Parameters.IParameter>();
				foreach (var p in parameters)
					ps.Add(new Ninject.Parameters.ConstructorArgument(p.Key, p.Value));
				return this.kernel.Get<T>(ps.ToArray());
			}
		}
	}
}
