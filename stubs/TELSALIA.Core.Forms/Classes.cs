// Stands in for the maker's TELSALIA.Core.Forms: view lookup and menu templates.
using System;
using System.Collections.Generic;
using System.Linq;
using TELSALIA.Core.Forms.ViewModels;
using Xamarin.Forms;

namespace TELSALIA.Core.Forms.Classes
{
    public static class ViewEngine
    {
        /// <summary>
        /// Each resolver maps a controller name and a view name to a page type, or to null.
        /// </summary>
        public static List<Func<string, string, Type>> Resolvers { get; } = new List<Func<string, string, Type>>();

        public static Type Resolve(string controller, string view)
        {
            return Resolvers.Select(m => m(controller, view)).FirstOrDefault(m => m != null);
        }
    }

    public class PrimarySecondaryMenuItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Primary { get; set; }
        public DataTemplate Secondary { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is PrimaryMenuItem ? Primary : Secondary;
        }
    }
}
