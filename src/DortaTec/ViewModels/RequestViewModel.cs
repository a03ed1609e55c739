/*
 * Wraps one request for display, exposing texts and images read from the request and from the
 * device and facility linked to it. Members return fallback values when RequestData is null. The
 * device-based texts need the ParentDevice and Root links set beforehand, as
 * RequestViewModelCollection.ReadData does.
 */
namespace DortaTec.ViewModels
{
    using System.Collections.Generic;
    using DortaTec.GlobalResources;
    using DortaTec.Views;
    using EvdaVex.GlobalValues;
    using EvdaVex.GlobalValues.DataModel;
    using EvdaVex.GlobalValues.JSONModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Request = EvdaVex.GlobalValues.JSONModels.Request;

    public class RequestViewModel : BaseViewModel
    {
        public RequestViewModel(Request requestData)
        {
            this.RequestData = requestData;

            this.Comments = requestData == null ? null : requestData.Comments;
        }

        /// <summary>
        /// Joins the request's raw time text and its Id into one string; without a request it is
        /// "0".
        /// </summary>
        public string RequestIdentifier => this.RequestData == null ? "0" : this.RequestData.RawTime.ToString() + this.RequestData.Id;

        public Request RequestData
        {
            get; set;
        }

        public ImageSource StateImage => this.RequestData == null ? string.Empty : this.RequestData.StateImage;

        public bool IsTechnicanConnected => this.RequestData == null ? false : this.RequestData.IsTechnicanConnected;

        /// <summary>
        /// Formats "CustomerName - ServerName" from the facility linked as ParentDevice.Root. Only
        /// RequestData itself is checked for null, so ParentDevice and Root must already be set.
        /// </summary>
        public string NodeName => this.RequestData == null ? string.Empty : this.RequestData.ParentDevice.Root.CustomerName + " - " + this.RequestData.ParentDevice.Root.ServerName;

        public string DeviceName
        {
            get
            {
                var name = string.Empty;
                if (this.RequestData != null && this.RequestData.ParentDevice != null)
                {
                    name += this.RequestData.ParentDevice.BaseName;

                    if (this.RequestData.ParentDevice.Parent != null)
                    {
                        // The parent's base name goes in front, separated by a space, and leading
                        // whitespace is trimmed. A parent named Line and a device named Press give
                        // "Line Press"; a parent whose base name is null or empty gives "Press".
                        name = (this.RequestData.ParentDevice.Parent.BaseName + " " + this.RequestData.ParentDevice.BaseName).TrimStart();
                    }
                }

                return name;
            }
        }

        public string DeviceType => this.RequestData == null ? string.Empty : this.RequestData.ParentDevice.BaseType;

        public string DeviceId => this.RequestData == null ? string.Empty : this.RequestData.ParentDevice.BaseID;

        public string RequestTime => this.RequestData == null ? string.Empty : this.RequestData.StartTime.ToString();

        public List<Comment> Comments { get; set; }
    }
}
