/*
 * Keeps the display state of a device page as bindable properties: texts, colors, images,
 * visibility flags and the device's alarms, requests and comments. Most setters pass the value and
 * its backing field to the base class's SetProperty. DeviceCounter also updates AdditionalDevices,
 * and the Requests setter also announces SortedRequests. Computed members read the stored state on
 * each access: SortedRequests rebuilds a newest-first list, the button colors and texts follow
 * HasAlarms and HasRequests, and Line1 to Line3 pass through CheckLength. CheckLength shortens
 * text to a width taken from the screen or from the device idiom.
 */
namespace DortaTec.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using DortaTec.GlobalResources;
    using DortaTec.Views;
    using EvdaVex.GlobalValues;
    using EvdaVex.GlobalValues.DataModel;
    using EvdaVex.GlobalValues.JSONModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public class DeviceBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts true, so additional devices count as present until DeviceCounter receives a
        /// number of zero or less.
        /// </summary>
        private bool additionalDevices = true;
        private bool hasNoContract = false;
        private bool hasNotAllCompliance = false;
        private bool hasRequests = false;
        private bool hasAlarms = false;
        /// <summary>
        /// The progress bar and its text start visible until a caller turns them off.
        /// </summary>
        private bool progressBarIsVisible = true;
        private bool progressTextIsVisible = true;

        private string captionInfoText = string.Empty;

        /// <summary>
        /// The three collections start empty, not null, so SortedRequests can iterate requests
        /// before Requests is ever assigned.
        /// </summary>
        private ObservableCollection<Alarm> alarms = new ObservableCollection<Alarm>();

        private ObservableCollection<Request> requests = new ObservableCollection<Request>();

        private ObservableCollection<Comment> comments = new ObservableCollection<Comment>();

        private LayoutOptions headerOptions = LayoutOptions.Center;

        private bool isTabVisible = true;

        private bool isVisibleGoods = true;

        private bool isVisibleRejects = true;
        private ImageSource tabImage2;
        private ImageSource tabImage3;
        private ImageSource tabImage4;
        private ImageSource deviceImage;
        private ImageSource deviceImageDefault;
        private ImageSource deviceImageSelected;
        private ImageSource deviceStateImageSource;
        private ImageSource productionStateImageSource;
        private ImageSource machineImage;
        /// <summary>
        /// Backing fields for TextColorLine1 to TextColorLine3, in that order.
        /// </summary>
        private Color textColorTab1;
        private Color textColorTab2;
        private Color textColorTab3;
        private Color deviceTypeTextColorDefault;
        private Color deviceTypeTextColorSelected;
        private string deviceCounter;
        private string line1;
        private string line2;
        private string line3;
        private string label1;
        private string label2;
        private string label3;
        private string label4;
        private string label5;
        private string label6;
        private string label7;
        private string label8;
        private string label9;
        private bool isProgressVisible = true;
        private double processValue;
        private string progressText;
        private Color machineInfoTextColor;
        /// <summary>
        /// The caption starts hidden and no technician is marked as connected.
        /// </summary>
        private bool isCaptionVisible = false;
        private bool technicanConnected = false;

        public string CaptionInfoText
        {
            get
            {
                return this.captionInfoText;
            }

            set
            {
                this.SetProperty(ref this.captionInfoText, value);
            }
        }

        public bool IsTabVisible
        {
            get
            {
                return this.isTabVisible;
            }

            set
            {
                this.SetProperty(ref this.isTabVisible, value);
            }
        }

        public bool IsCaptionVisible
        {
            get
            {
                return this.isCaptionVisible;
            }

            set
            {
                this.SetProperty(ref this.isCaptionVisible, value);
            }
        }

        public LayoutOptions HeaderOptions
        {
            get
            {
                return this.headerOptions;
            }

            set
            {
                this.SetProperty(ref this.headerOptions, value);
            }
        }

        public ObservableCollection<Alarm> Alarms
        {
            get
            {
                return this.alarms;
            }

            set
            {
                this.SetProperty(ref this.alarms, value);
            }
        }

        /// <summary>
        /// Built anew on every read from the current Requests collection. Adding items to that
        /// collection or removing them raises no change notice for this property; only replacing
        /// Requests does.
        /// </summary>
        public List<Request> SortedRequests
        {
            get
            {
                // The comparer swaps its arguments, so keys sort in descending order. Each key
                // begins with the start time in yyyyMMddHHmmss form, whose digit order follows
                // time order, so the latest request comes first.
                var list = new SortedList<string, Request>(Comparer<string>.Create((x, y) => y.CompareTo(x)));
                foreach (var request in this.requests)
                {
                    // Appending Id keeps apart two requests that started in the same second. If
                    // both the time and the Id match, SortedList.Add throws an ArgumentException
                    // for the duplicate key.
                    list.Add(request.StartDateTime.ToString("yyyyMMddHHmmss") + request.Id, request);
                }

                // With no requests, one placeholder entry is returned, so the caller always gets
                // at least one item.
                if (list.Count == 0)
                {
                    // The placeholder is a bare Request with only RawStateDescription set, to the
                    // localized empty-list text; its other members keep their defaults.
                    var emptyRequest = new Request() { RawStateDescription = ResourceContainer.AppResources["List.EmptyData"].ToString() };
                    list.Add(string.Empty, emptyRequest);
                }

                return list.Values.ToList();
            }
        }

        public ObservableCollection<Request> Requests
        {
            get
            {
                return this.requests;
            }

            set
            {
                this.SetProperty(ref this.requests, value);
                // SortedRequests is computed, so it is announced by hand after the collection is
                // replaced. Changes inside the collection do not pass through this setter.
                OnPropertyChanged(nameof(this.SortedRequests));
            }
        }

        public ObservableCollection<Comment> Comments
        {
            get
            {
                return this.comments;
            }

            set
            {
                this.SetProperty(ref this.comments, value);
            }
        }

        public bool AdditionalDevices
        {
            get
            {
                return this.additionalDevices;
            }

            set
            {
                this.SetProperty(ref this.additionalDevices, value);
            }
        }

        public string DeviceCounter
        {
            get
            {
                return this.deviceCounter;
            }

            set
            {
                // A value that parses as an integer updates AdditionalDevices before the text is
                // stored. For example, "3" gives true and "0" or "-1" gives false, while null or
                // "abc" leaves AdditionalDevices as it was.
                int counter;
                if (int.TryParse(value, out counter))
                {
                    this.AdditionalDevices = counter > 0;
                }

                this.SetProperty(ref this.deviceCounter, value);
            }
        }

        /// <summary>
        /// CustomerName and DeviceTitle are plain auto-properties and raise no change notice when
        /// set.
        /// </summary>
        public string CustomerName { get; set; }

        public string DeviceTitle { get; set; }

        public bool HasNoContract
        {
            get
            {
                return this.hasNoContract;
            }

            set
            {
                this.SetProperty(ref this.hasNoContract, value);
            }
        }

        public bool HasNotAllCompliance
        {
            get
            {
                return this.hasNotAllCompliance;
            }

            set
            {
                this.SetProperty(ref this.hasNotAllCompliance, value);
            }
        }

        public bool HasRequests
        {
            get
            {
                return this.hasRequests;
            }

            set
            {
                this.SetProperty(ref this.hasRequests, value);
            }
        }

        public bool TechnicanConnected
        {
            get
            {
                return this.technicanConnected;
            }

            set
            {
                this.SetProperty(ref this.technicanConnected, value);
            }
        }

        public bool HasAlarms
        {
            get
            {
                return this.hasAlarms;
            }

            set
            {
                this.SetProperty(ref this.hasAlarms, value);
            }
        }

        public ImageSource DeviceImage
        {
            get
            {
                return this.deviceImage;
            }

            set
            {
                this.SetProperty(ref this.deviceImage, value);
            }
        }

        public ImageSource TabImage2
        {
            get
            {
                return this.tabImage2;
            }

            set
            {
                this.SetProperty(ref this.tabImage2, value);
            }
        }

        public ImageSource TabImage3
        {
            get
            {
                return this.tabImage3;
            }

            set
            {
                this.SetProperty(ref this.tabImage3, value);
            }
        }

        public ImageSource TabImage4
        {
            get
            {
                return this.tabImage4;
            }

            set
            {
                this.SetProperty(ref this.tabImage4, value);
            }
        }

        public ImageSource DeviceImageDefault
        {
            get
            {
                return this.deviceImageDefault;
            }

            set
            {
                this.SetProperty(ref this.deviceImageDefault, value);
            }
        }

        public ImageSource DeviceImageSelected
        {
            get
            {
                return this.deviceImageSelected;
            }

            set
            {
                this.SetProperty(ref this.deviceImageSelected, value);
            }
        }

        /// <summary>
        /// Reads and writes textColorTab1; TextColorLine2 and TextColorLine3 map to textColorTab2
        /// and textColorTab3 the same way.
        /// </summary>
        public Color TextColorLine1
        {
            get
            {
                return this.textColorTab1;
            }

            set
            {
                this.SetProperty(ref this.textColorTab1, value);
            }
        }

        public Color TextColorLine2
        {
            get
            {
                return this.textColorTab2;
            }

            set
            {
                this.SetProperty(ref this.textColorTab2, value);
            }
        }

        public Color TextColorLine3
        {
            get
            {
                return this.textColorTab3;
            }

            set
            {
                this.SetProperty(ref this.textColorTab3, value);
            }
        }

        public Color DeviceTypeTextColorDefault
        {
            get
            {
                return this.deviceTypeTextColorDefault;
            }

            set
            {
                this.SetProperty(ref this.deviceTypeTextColorDefault, value);
            }
        }

        public Color DeviceTypeTextColorSelected
        {
            get
            {
                return this.deviceTypeTextColorSelected;
            }

            set
            {
                this.SetProperty(ref this.deviceTypeTextColorSelected, value);
            }
        }

        public ImageSource DeviceStateImageSource
        {
            get
            {
                return this.deviceStateImageSource;
            }

            set
            {
                this.SetProperty(ref this.deviceStateImageSource, value);
            }
        }

        public ImageSource ProductionStateImageSource
        {
            get
            {
                return this.productionStateImageSource;
            }

            set
            {
                this.SetProperty(ref this.productionStateImageSource, value);
            }
        }

        public ImageSource MachineImage
        {
            get
            {
                return this.machineImage;
            }

            set
            {
                this.SetProperty(ref this.machineImage, value);
            }
        }

        /// <summary>
        /// The getter returns the stored text shortened by CheckLength; the setter stores it whole.
        /// </summary>
        public string Line1
        {
            get
            {
                return CheckLength(this.line1);
            }

            set
            {
                this.SetProperty(ref this.line1, value);
            }
        }

        /// <summary>
        /// Shortened on read, like Line1. The stored text stays whole, so a later change in screen
        /// width gives a different cut on the next read.
        /// </summary>
        public string Line2
        {
            get
            {
                return CheckLength(this.line2);
            }

            set
            {
                this.SetProperty(ref this.line2, value);
            }
        }

        public string Line3
        {
            get
            {
                return CheckLength(this.line3);
            }

            set
            {
                this.SetProperty(ref this.line3, value);
            }
        }

        public string Label1
        {
            get
            {
                return this.label1;
            }

            set
            {
                this.SetProperty(ref this.label1, value);
            }
        }

        public string Label2
        {
            get
            {
                return this.label2;
            }

            set
            {
                this.SetProperty(ref this.label2, value);
            }
        }

        public string Label3
        {
            get
            {
                return this.label3;
            }

            set
            {
                this.SetProperty(ref this.label3, value);
            }
        }

        public string Label4
        {
            get
            {
                return this.label4;
            }

            set
            {
                this.SetProperty(ref this.label4, value);
            }
        }

        public string Label5
        {
            get
            {
                return this.label5;
            }

            set
            {
                this.SetProperty(ref this.label5, value);
            }
        }

        public string Label6
        {
            get
            {
                return this.label6;
            }

            set
            {
                this.SetProperty(ref this.label6, value);
            }
        }

        public string Label7
        {
            get
            {
                return this.label7;
            }

            set
            {
                this.SetProperty(ref this.label7, value);
            }
        }

        public string Label8
        {
            get
            {
                return this.label8;
            }

            set
            {
                this.SetProperty(ref this.label8, value);
            }
        }

        public string Label9
        {
            get
            {
                return this.label9;
            }

            set
            {
                this.SetProperty(ref this.label9, value);
            }
        }

        public bool IsProgressVisible
        {
            get
            {
                return this.isProgressVisible;
            }

            set
            {
                this.SetProperty(ref this.isProgressVisible, value);
            }
        }

        public bool IsVisibleGoods
        {
            get
            {
                return this.isVisibleGoods;
            }

            set
            {
                this.SetProperty(ref this.isVisibleGoods, value);
            }
        }

        public bool IsVisibleRejects
        {
            get
            {
                return this.isVisibleRejects;
            }

            set
            {
                this.SetProperty(ref this.isVisibleRejects, value);
            }
        }

        public double ProcessValue
        {
            get
            {
                return this.processValue;
            }

            set
            {
                this.SetProperty(ref this.processValue, value);
            }
        }

        public bool ProgressBarIsVisible
        {
            get
            {
                return this.progressBarIsVisible;
            }

            set
            {
                this.SetProperty(ref this.progressBarIsVisible, value);
            }
        }

        public string ProgressText
        {
            get
            {
                return this.progressText;
            }

            set
            {
                this.SetProperty(ref this.progressText, value);
            }
        }

        public bool ProgressTextIsVisible
        {
            get
            {
                return this.progressTextIsVisible;
            }

            set
            {
                this.SetProperty(ref this.progressTextIsVisible, value);
            }
        }

        /// <summary>
        /// Evaluated on every read: the red resource while HasAlarms is true, grey otherwise.
        /// Nothing in this class raises a change notice for it when HasAlarms changes, so a binding
        /// shows a new color only when it reads the property again.
        /// </summary>
        public Color AlarmButtonColor => this.HasAlarms ? (Color)ResourceContainer.AppResources["TorleLixRed"] : (Color)ResourceContainer.AppResources["ZENVARELGrey20"];

        public Color RequestButtonColor => this.HasRequests ? (Color)ResourceContainer.AppResources["TorleLixRed"] : (Color)ResourceContainer.AppResources["ZENVARELGrey20"];

        /// <summary>
        /// AlarmCounter and RequestCounter are plain auto-properties. They appear in the button
        /// texts only while HasAlarms or HasRequests is true.
        /// </summary>
        public int AlarmCounter { get; set; }

        public int RequestCounter { get; set; }

        /// <summary>
        /// Fills the localized alarm template with the alarm count, formatted in the current thread
        /// culture, or with the localized no-object text when HasAlarms is false. With HasAlarms
        /// true and AlarmCounter 4, the template's placeholder receives "4".
        /// </summary>
        public string AlarmButtonText => string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                ResourceContainer.AppResources["DevicePage.AlarmInfo.Text"].ToString(),
                this.HasAlarms ? this.AlarmCounter.ToString(System.Threading.Thread.CurrentThread.CurrentCulture) : ResourceContainer.AppResources["Global.NoObject"].ToString());

        /// <summary>
        /// Built the same way as AlarmButtonText, from the request template, HasRequests and
        /// RequestCounter.
        /// </summary>
        public string RequestButtonText => string.Format(
                    System.Threading.Thread.CurrentThread.CurrentCulture,
                    ResourceContainer.AppResources["DevicePage.RequestInfo.Text"].ToString(),
                    this.HasRequests ? this.RequestCounter.ToString(System.Threading.Thread.CurrentThread.CurrentCulture) : ResourceContainer.AppResources["Global.NoObject"].ToString());

        public Color MachineInfoTextColor
        {
            get
            {
                return this.machineInfoTextColor;
            }

            set
            {
                this.SetProperty(ref this.machineInfoTextColor, value);
            }
        }

        /// <summary>
        /// Returns the input cut to a maximum number of characters chosen from the screen width or
        /// the device idiom, with " ..." appended when it is cut. Null or empty input gives an
        /// empty string.
        /// </summary>
        private static string CheckLength(string input)
        {
            // Fallback width, kept when the screen width is not above 16 and the idiom is neither
            // phone nor tablet.
            var length = 24;
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // A screen width above 16 takes precedence over the idiom. Integer division by 16
            // gives the character count, so a width of 400 allows 25 characters and a width of 17
            // allows 1.
            if (App.ScreenWidth > 16)
            {
                length = App.ScreenWidth / 16;
            }
            else
            {
                // Without a usable screen width, phones get 24 characters and tablets 35.
                switch (Xamarin.Forms.Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        length = 24;
                        break;
                    case TargetIdiom.Tablet:
                        length = 35;
                        break;
                    default:
                        break;
                }
            }

            if (length < 1)
            {
                return input;
            }

            // Cut text keeps its first length characters and gains " ...", so the result is four
            // characters longer than length. A 30-character input with length 25 becomes 25
            // characters plus " ...", 29 in all.
            if (input.Length > length)
            {
                return input.Substring(0, length) + " ...";
            }

            return input;
        }
    }
}
