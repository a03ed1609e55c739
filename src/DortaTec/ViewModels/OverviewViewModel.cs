/*
 * Describes one device entry in the overview. It carries string identifiers for the device and its
 * group, a reference to a layout grid, a linked OverviewViewModel, and its own device type.
 * ToString joins the inherited Line1, Line2 and Line3 texts into a single label.
 */
using static EvdaVex.GlobalValues.Enumerations;
using Xamarin.Forms;
using System;
using EvdaVex.TorleLixBase;
using DortaTec.Views;
using Xamarin.Essentials;
using DortaTec.GlobalResources;
using DortaTec.Controls;
using static EvdaVex.TorleLixBase.Settings;
using EvdaVex.GlobalValues;

namespace DortaTec.ViewModels
{
    public class OverviewViewModel : DeviceBaseViewModel
    {
        OverviewViewModel keyValue;
        public OverviewViewModel KeyValue
        {
            get => keyValue;
            set => SetProperty(ref keyValue, value);
        }

        /// <summary>
        /// Starts as Unknown until a caller assigns a type.
        /// </summary>
        private DeviceType deviceType = DeviceType.Unknown;
        #region public properties
        public string GroupID { get; set; }
        public string InternalId { get; set; }
        public string GroupInternalId { get; set; }


        public Xamarin.Forms.Grid ContainerGrid { get; set; }



        /// <summary>
        /// `new` hides the inherited Type, so code that holds this object through a base-class
        /// reference reads the base member, not this field.
        /// </summary>
        public new DeviceType Type
        {
            get { return deviceType; }
            set { SetProperty(ref deviceType, value); }
        }
        #endregion



        public OverviewViewModel()
        {
        }

        public override string ToString()
        {
            // Formats with the current thread's culture. For example, "A", "B" and "C" give "A, B
            // - C".
            return string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0}, {1} - {2}", Line1, Line2, Line3);
        }
    }
}
