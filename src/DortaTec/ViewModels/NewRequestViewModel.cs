/*
 * Collects a service-request form plus one optional attachment and posts it through the default
 * web requester. The constructor creates an empty attachment list and registers the page with the
 * translator before starting translation. SendRequest builds a form-field dictionary from the
 * stored session, the device details and the user's text. It adds the first attachment whose file
 * still exists and returns the requester's result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DortaTec.Controls;
using DortaTec.GlobalResources;
using DortaTec.Services;
using DortaTec.Views;
using DortaTec.ViewModels;
using EvdaVex.TorleLixBase;
using Plugin.CurrentActivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues;

namespace DortaTec.ViewModels
{
    public class NewRequestViewModel : NewRequestViewBase
    {
        public NewRequestViewModel(string server, string deviceNumber, DeviceType deviceType, string customerName) : base(server, deviceNumber, deviceType, customerName)
        {
            Attachments = new CustomList<Attachment>();

            Translator.Instance.RegisterPageForTranslate(this);

            StartTranslate();
        }

        public CustomList<Attachment> Attachments { get; set; }

        public override async Task<bool> SendRequest()
        {
            // The session is read by blocking on the async settings lookup, defaulting to empty.
            // In the free-text fields, spaces become a "<+>" marker that URL encoding turns into
            // "%3C%2B%3E", which is then replaced by "%20". So "no power" arrives as "no%20power"
            // instead of the "+" that WebUtility.UrlEncode would emit. The symptoms text gets its
            // suffix after encoding.
            var data = new Dictionary<string, string>()
                {
                    { "session", Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString() },
                    { "server", DeviceDetail.Servername },
                    { "machine", DeviceDetail.BaseID },
                    { "requester_name", contactName.Trim() },
                    { "requester_telephone", ContactTelephone.Trim() },
                    { "machine_state", GetSelectedIndexData(MachineState).ToString() },
                    {
                        "error_symptoms",
                        WebUtility.UrlEncode(
                            ErrorDescription.Trim()
                            .Replace(" ", "<+>"))
                            .Replace("%3C%2B%3E", "%20") + " *sent from App"
                    },
                    {
                        "counteractive_measures",
                        WebUtility.UrlEncode(
                            CounteractiveMeasures.Trim()
                            .Replace(" ", "<+>"))
                            .Replace("%3C%2B%3E", "%20")
                    }
                };


            // Attachments whose file no longer exists are skipped. The base64 text is URL-encoded
            // because '+', '/' and '=' would otherwise be altered in transit. A request carries one
            // attachment, so the first existing file is sent.
            foreach (var item in Attachments)
            {
                if (item.HasFileInfo)
                {
                    var base64 = item.GetBase64String();
                    
                    base64 = WebUtility.UrlEncode(base64);

                    // The name is sent without its directory.
                    data.Add("attach_name", Path.GetFileName(item.Source.FullName));
                    data.Add("attach_data", base64);
                    // Leaving the loop here also keeps Dictionary.Add from being called twice with
                    // the same keys, which would throw.
                    break;
                }
            }

            return await WebRequesterFactory.DefaultWebRequester.AddNewRequest(data);
        }
    }
}
