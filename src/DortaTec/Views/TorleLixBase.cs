using System;
using EvdaVex.GlobalValues.DataModel;
using Color = Xamarin.Forms.Color;
using DortaTec.ViewModels;
using EvdaVex.GlobalValues;
using DortaTec.GlobalResources;
using Newtonsoft.Json;
using EvdaVex.GlobalValues.JSONModels;
using DortaTec.Services;
using Xamarin.Forms;
using Plugin.CurrentActivity;

namespace DortaTec.Views
{
    /// <summary>
    /// Base page with a refresh toolbar item
    /// </summary>
    public class TorleLixBase : ActivityScreenBase, ITranslator
    {
        #region Constructors

        /// <summary>
        /// Create instance of page using a new view model
        /// </summary>
        public TorleLixBase() : this(new BaseViewModel())
        { 
        }
       
        /// <summary>
        /// Create instance of page using parent view model
        /// </summary>
        /// <param name="model">Instance of `BaseViewModel`</param>
        public TorleLixBase(BaseViewModel model) : base(model)
        {
            // The button is added in the constructor, so every page derived from this base gets a
            // refresh item.
            AddRefreshButton();
        }
        #endregion

        public void AddRefreshButton()
        {
            // The concatenation with "" turns a missing resource value into an empty string
            // instead of null.
            var refreshToolbarItem = new ToolbarItem
            {
                Text = ResourceContainer.AppResources["Icon.Refresh.Text"] + "",
                IconImageSource = ImageSource.FromFile(ResourceContainer.AppResources["Icon.Refresh"] + ""),
                Order = ToolbarItemOrder.Primary,
                Priority = 1
            };

            // The handler is virtual and empty here, so clicking does nothing unless a subclass
            // overrides RefreshClicked.
            refreshToolbarItem.Clicked += RefreshClicked;
            ToolbarItems.Add(refreshToolbarItem);
        }


        /// <summary>
        /// Start translate page text
        /// </summary>
        public virtual void StartTranslate() { }

        /// <summary>
        /// Handle a click on the refresh toolbar item
        /// </summary>
        /// <param name="sender">Sender information</param>
        /// <param name="e">Event information</param>
        public virtual void RefreshClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This is an empty hook. A subclass that needs reloading overrides it.
        /// </summary>
        public virtual void ReloadData()
        {
        }
    }
}
