/*
 * Represents one row of a request form, which can be an editor, picker, button, attachment preview
 * or comment, together with the data shown in it. The constructor fixes the row's binding, cell
 * type and enabled state and finds the picker position of any initial text. It then raises change
 * notifications for the bound properties at once, because it writes backing fields directly.
 * SetData refreshes the row from a comment, an attachment file or another row of the same binding.
 * The Is flags decide which control the row shows, IsValid switches the border colour, and the
 * label, placeholder and height properties derive from binding, cell type and required state.
 */
using EvdaVex.GlobalValues.DataModel;
using EvdaVex.GlobalValues.JSONModels;
using System.Collections;
using System.IO;
using Xamarin.Forms;
using DortaTec.GlobalResources;
using DortaTec.Services;

namespace DortaTec.ViewModels
{
    public class RequestCelllViewModel : DevicePageViewModel
    {
        private ImageSource preview;

        private bool showDelete;

        private bool isValid;

        private string text1 = string.Empty;

        private string text2 = string.Empty;

        private string text3 = string.Empty;

        private string machineState = string.Empty;

        private string deviceName = string.Empty;

        /// <summary>
        /// Default frame height; RequestedHeight adds 10, so a plain row asks for 50.
        /// </summary>
        private int frameHeight = 40;

        /// <summary>
        /// -1 means no picker entry is selected; the SelectedIndex setter never writes -1 back.
        /// </summary>
        private int selectedIndex = -1;

        private bool cellIsVisible = true;

        private Color borderColor = (Color)ResourceContainer.AppResources["BorderColor"];

        /// <summary>
        /// Set by SetData for attachment rows: true for the enabled add button, and false for the
        /// disabled button and for filled attachment rows.
        /// </summary>
        public bool IsAddButton { get; set; } = true;

        public RequestCelllViewModel(DevicePageViewModel baseModel, int listCount, string key, RequestViewModel modeldata, bool isRequired, RequestLineType type, RequestBinding binding, Attachment data, bool isEnabled = false, string text1 = "", string text2 = "", string text3 = "", ImageSource preview = null)
            : base(baseModel.ServerName, baseModel.DeviceNumber, baseModel.DeviceType, baseModel.CustomerName)
        {
            this.DeviceDetail = baseModel.DeviceDetail;
            ListCount = listCount;
            this.text1 = text1;
            this.text2 = text2;
            this.text3 = text3;
            Key = key;
            // A row is required only when it is also enabled, and a disabled row is read-only.
            IsRequired = isRequired && isEnabled;
            IsReadOnly = !isEnabled;
            Binding = binding;
            RowIsEnabled = isEnabled;
            CellType = type;
            ViewModel = modeldata;
            Data = data;
            BorderColor = (Color)ResourceContainer.AppResources["BorderColor"];
            Preview = preview;
            // Binding must be assigned before this loop, because ItemSource chooses its list from
            // it. For rows other than State and Equipment the list is empty and SelectedIndex
            // stays -1. Otherwise the first entry whose text equals text1 is selected.
            int index = 0;

            foreach (var item in this.ItemSource)
            {
                if (item.ToString() == text1)
                {
                    SelectedIndex = index;
                    break;
                }

                index++;
            }

            // Needed because the fields above were written without notification.
            this.RaiseAllPropertyChanged();
        }

        /// <summary>
        /// Comment rows with data show the comment's date, user and text and drop any preview.
        /// Other rows clear Text2 and Text3 first, then fill by binding. The model argument is read
        /// only for the text, state and equipment bindings.
        /// </summary>
        public void SetData(RequestCelllViewModel model)
        {
            if (Data != null && CellType == RequestLineType.Comment)
            {
                if (Data.Data is EvdaVex.GlobalValues.JSONModels.Comment comment)
                {
                    Text1 = comment.DateTimeValue;
                    Text2 = comment.User;
                    Text3 = comment.Data;
                }

                Preview = null;

                return;
            }

            Text2 = string.Empty;
            Text3 = string.Empty;

            switch (Binding)
            {
                case RequestBinding.Attachment:
                    if (CellType == RequestLineType.Button)
                    {
                        // An enabled button offers adding a document; a disabled one shows the
                        // only-one text and is not an add button.
                        if (RowIsEnabled)
                        {
                            this.IsAddButton = true;
                            Text1 = ResourceContainer.AppResources["NewRequest.Dokument"].ToString();
                        }
                        else
                        {
                            IsAddButton = false;
                            Text1 = ResourceContainer.AppResources["NewRequest.Dokument.OnlyOne"].ToString();
                        }
                    }
                    else if (Data != null)
                    {
                        this.IsAddButton = false;
                        // A row holding a file is valid, which also resets the border to the
                        // normal colour.
                        this.IsValid = isValid = true;
                        Text1 = Path.GetFileName(Data.Source.FullName);
                        Text2 = Data.Source.CreationTime.ToShortDateString();
                        long size = Data.Source.Length;
                        string extension = "B";

                        // Each step divides by 1024 with integer division while the size is above
                        // 1024. For example, 5,000,000 bytes gives 4882 KB, then "4 MB"; exactly
                        // 1024 bytes stays "1024 B".
                        if (size > 1024)
                        {
                            extension = "KB";
                            size /= 1024;
                        }

                        if (size > 1024)
                        {
                            extension = "MB";
                            size /= 1024;
                        }

                        if (size > 1024)
                        {
                            extension = "GB";
                            size /= 1024;
                        }

                        Text3 = $"{size} {extension}";
                        Preview = Data.Preview;
                    }

                    break;

                case RequestBinding.StartTime:
                case RequestBinding.Telefon:
                case RequestBinding.ContactData:
                case RequestBinding.ErrorDescription:
                case RequestBinding.Doing:
                    Text1 = model.Text1;
                    break;

                case RequestBinding.State:
                    // Goes through the setter, which only takes the value when this row is an
                    // enabled picker.
                    MachineState = model.MachineState;
                    break;

                case RequestBinding.Equipment:
                    // The setter ignores the select prompt, so a prompt shown by the source row is
                    // not copied as a name.
                    DeviceName = model.DeviceName;

                    break;

                default:
                    break;
            }
        }

        public int ListCount { get; private set; }

        public Attachment Data { get; private set; }

        public string Key { get; private set; }

        public RequestBinding Binding { get; private set; }

        public RequestViewModel ViewModel { get; private set; }

        public RequestLineType CellType { get; set; }

        public bool RowIsEnabled { get; private set; }

        public bool IsReadOnly { get; private set; }

        public Color BorderColor
        {
            get => this.borderColor;

            set
            {
                this.borderColor = value;
                this.OnPropertyChanged(nameof(BorderColor));
            }
        }

        public int SelectedIndex
        {
            get => this.selectedIndex;

            // Ignores -1 and unchanged values, so a picker keeps its last valid position when a
            // text is not found.
            set
            {
                if (value == -1)
                {
                    return;
                }

                if (this.selectedIndex == value)
                {
                    return;
                }

                this.selectedIndex = value;

                this.OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        public bool IsRequired { get; private set; }

        public bool IsValid
        {
            get => this.isValid;

            set
            {
                // The colour is written to the field, and BorderColor is raised after IsValid, so
                // the border follows every validation result.
                this.isValid = value;

                if (this.isValid)
                {
                    this.borderColor = (Color)ResourceContainer.AppResources["BorderColor"];
                }
                else
                {
                    this.borderColor = (Color)ResourceContainer.AppResources["ZENVARELRed"];
                }

                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        public bool ShowDelete
        {
            get => this.showDelete;

            set
            {
                this.showDelete = value;
                this.OnPropertyChanged(nameof(this.ShowDelete));
                // Preview is raised as well, so bindings on it are evaluated again.
                this.OnPropertyChanged(nameof(Preview));
            }
        }

        public ImageSource Preview
        {
            get => this.preview;

            set
            {
                // IsAddButton and IsPreview are raised with it, so the bindings that depend on
                // them read the new state.
                this.preview = value;
                OnPropertyChanged(nameof(IsAddButton));
                this.OnPropertyChanged(nameof(Preview));
                this.OnPropertyChanged(nameof(IsPreview));
            }
        }

        public IList ItemSource
        {
            get
            {
                // State rows list the localized state texts and Equipment rows list all devices;
                // any other row gets an empty list, built anew on each read.
                if (this.Binding == RequestBinding.State)
                {
                    return NewRequestViewBase.GetPickerData();
                }

                if (this.Binding == RequestBinding.Equipment)
                {
                    return FacilitiesRoot.Instance.GetAllDevices();
                }

                return new System.Collections.Generic.List<string>();
            }
        }

        public string DeviceName
        {
            get
            {
                // While no device is chosen and the device list is visible, the select prompt is
                // shown instead of an empty name; ShowLabel reads the field, not this value.
                if (string.IsNullOrEmpty(deviceName) && IsDeviceListVisible)
                {
                    return ResourceContainer.AppResources["Messaging.Select"].ToString();
                }

                return this.deviceName;
            }

            set
            {
                // The prompt is never stored, so choosing it in the picker keeps the current name.
                if (value == ResourceContainer.AppResources["Messaging.Select"].ToString())
                {
                    return;
                }

                this.deviceName = value;
                this.OnPropertyChanged("DeviceName");
            }
        }

        public string MachineState
        {
            get
            {
                // On the first read while empty, the getter stores the select prompt in the field,
                // so afterwards the field holds the prompt rather than an empty string. ShowLabel
                // and Validate treat both as no choice.
                if (string.IsNullOrEmpty(machineState))
                {
                    this.machineState = ResourceContainer.AppResources["MachineRequestSelect"].ToString();
                }

                return this.machineState;
            }

            set
            {
                // Only an enabled dropdown accepts a value. The prompt is refused once a state
                // exists, null and unchanged values are ignored, and after the value is stored
                // SelectedIndex follows it.
                if (IsPicker)
                {
                    if (!string.IsNullOrEmpty(machineState) && value == ResourceContainer.AppResources["MachineRequestSelect"].ToString())
                    {
                        return;
                    }

                    if (value == null)
                    {
                        return;
                    }

                    if (value == this.machineState)
                    {
                        return;
                    }

                    this.machineState = value;
                    this.OnPropertyChanged("MachineState");

                    // A text not in the state list gives -1, which SelectedIndex ignores.
                    this.SelectedIndex = NewRequestViewBase.GetSelectedIndex(this.machineState);
                }
            }
        }

        public ImageSource IconSource { get; set; }

        /// <summary>
        /// Read-only rows other than attachments show their field name from a resource key built
        /// from the binding; for example, Telefon reads "NewRequest.Telefon". Editable required
        /// rows show the required text followed by " * ", and all other rows get an empty label.
        /// </summary>
        public string LabelText
        {
            get
            {
                try
                {
                    string text = string.Empty;

                    if (IsReadOnly)
                    {
                        if (this.Binding != RequestBinding.Attachment)
                        {
                            text = ResourceContainer.AppResources[string.Format("NewRequest.{0}", this.Binding.ToString())].ToString();
                        }
                    }
                    else if (IsRequired)
                    {
                        text = ResourceContainer.AppResources["NewRequest.Required"].ToString() + " * ";
                    }

                    return text;
                }
                catch (System.Exception e)
                {
                    // Any exception during the lookup is shown in the info box, and the label
                    // becomes "Error".
                    InfoBox.DefaultBox.ShowMessage(e);
                    return "Error";
                }
            }
        }

        /// <summary>
        /// Editable rows use the same binding key as placeholder, with "*" appended when required;
        /// read-only rows have none.
        /// </summary>
        public string PlaceholderText
        {
            get
            {
                try
                {
                    if (!IsReadOnly)
                    {
                        if (IsRequired)
                        {
                            return ResourceContainer.AppResources[string.Format("NewRequest.{0}", this.Binding.ToString())].ToString() + "*";
                        }

                        return ResourceContainer.AppResources[string.Format("NewRequest.{0}", this.Binding.ToString())].ToString();
                    }

                    return string.Empty;
                }
                catch (System.Exception e)
                {
                    InfoBox.DefaultBox.ShowMessage(e);
                    return "Error";
                }
            }
        }

        public string Text1
        {
            get
            {
                return this.text1;
            }

            set
            {
                this.text1 = value;
                this.OnPropertyChanged(nameof(Text1));
            }
        }

        public string Text2
        {
            get
            {
                return this.text2;
            }

            set
            {
                this.text2 = value;
                this.OnPropertyChanged(nameof(Text2));
            }
        }

        public string Text3
        {
            get
            {
                return this.text3;
            }

            set
            {
                this.text3 = value;
                this.OnPropertyChanged(nameof(Text3));
            }
        }

        /// <summary>
        /// Read-only rows show the label unless they are buttons. Editable rows show it only while
        /// a required field is still unfilled. Text rows show it while Text1 is empty, Equipment
        /// while the name field is empty, and State while the field is empty or still the prompt.
        /// Other bindings never show it.
        /// </summary>
        public bool ShowLabel
        {
            get
            {
                bool result = false;

                if (IsReadOnly)
                {
                    result = !IsButton;
                }
                else
                {
                    switch (Binding)
                    {
                        case RequestBinding.Telefon:
                        case RequestBinding.ContactData:
                        case RequestBinding.ErrorDescription:
                            result = string.IsNullOrEmpty(Text1) && IsRequired;
                            break;

                        case RequestBinding.Equipment:
                            result = string.IsNullOrEmpty(deviceName) && IsRequired;
                            break;

                        case RequestBinding.State:
                            result = (string.IsNullOrEmpty(machineState) || machineState == ResourceContainer.AppResources["MachineRequestSelect"].ToString())
                                                                    && IsRequired;
                            break;

                        default:
                            result = false;
                            break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Height of the label line: 15 when ShowLabel is true, otherwise 0.
        /// </summary>
        public int RequiredHeightRequest
        {
            get
            {
                if (ShowLabel)
                {
                    return 15;
                }

                return 0;
            }
        }

        public int FrameHeight
        {
            get => this.frameHeight;

            set
            {
                this.frameHeight = value;
                OnPropertyChanged(nameof(IsAddButton));
                OnPropertyChanged(nameof(IsPreview));
                this.OnPropertyChanged(nameof(FrameHeight));
            }
        }

        /// <summary>
        /// Attachment buttons are fixed at 40, attachment comments get at least 126 and attachment
        /// previews at least 150. Otherwise a negative frame height yields -1 and any other adds
        /// 10; for example, 200 gives 210. A comment at 200 also gives 210, since the minimums
        /// apply only below them.
        /// </summary>
        public int RequestedHeight
        {
            get
            {
                if (this.Binding == RequestBinding.Attachment && this.CellType == RequestLineType.Button)
                {
                    return 40;
                }

                if (this.Binding == RequestBinding.Attachment && this.CellType == RequestLineType.Comment && frameHeight < 126)
                {
                    return 126;
                }

                if (this.Binding == RequestBinding.Attachment && this.CellType == RequestLineType.Attachment && frameHeight < 150)
                {
                    return 150;
                }

                if (frameHeight < 0)
                {
                    return -1;
                }

                return frameHeight + 10;
            }
        }

        public bool CellIsVisible
        {
            get
            {
                return this.cellIsVisible;
            }

            set
            {
                this.cellIsVisible = value;
                this.OnPropertyChanged(nameof(CellIsVisible));
            }
        }

        public bool IsButton
        {
            get
            {
                return this.CellType == RequestLineType.Button;
            }
        }

        /// <summary>
        /// A picker needs a dropdown cell on an enabled row; a disabled dropdown falls through to
        /// IsEditor.
        /// </summary>
        public bool IsPicker
        {
            get
            {
                return this.CellType == RequestLineType.Dropdown && this.RowIsEnabled && !this.IsButton;
            }
        }

        /// <summary>
        /// The fallback control: any row that is not a picker, button, preview or comment shows an
        /// editor.
        /// </summary>
        public bool IsEditor
        {
            get
            {
                return !this.IsPicker && !this.IsButton && !this.IsPreview && !this.IsComment;
            }
        }

        public bool IsState
        {
            get
            {
                return this.IsPicker && this.Binding == RequestBinding.State;
            }
        }

        public bool IsEquipment
        {
            get
            {
                return this.IsPicker && this.Binding == RequestBinding.Equipment;
            }
        }

        /// <summary>
        /// Preview and comment rows both need the Attachment binding; the cell type tells them
        /// apart.
        /// </summary>
        public bool IsPreview
        {
            get
            {
                return this.CellType == RequestLineType.Attachment && this.Binding == RequestBinding.Attachment;
            }
        }

        public bool IsComment
        {
            get
            {
                return this.CellType == RequestLineType.Comment && this.Binding == RequestBinding.Attachment;
            }
        }

        /// <summary>
        /// Raises change notification for the listed properties, including derived ones such as
        /// RequestedHeight, ShowLabel and LabelText that have no setter.
        /// </summary>
        public void RaiseAllPropertyChanged()
        {
            OnPropertyChanged(nameof(ItemSource));
            OnPropertyChanged(nameof(IconSource));
            this.OnPropertyChanged(nameof(SelectedIndex));
            this.OnPropertyChanged(nameof(MachineState));
            this.OnPropertyChanged(nameof(IsState));
            this.OnPropertyChanged(nameof(IsPreview));
            this.OnPropertyChanged(nameof(IsPicker));
            this.OnPropertyChanged(nameof(Text1));
            this.OnPropertyChanged(nameof(Text2));
            this.OnPropertyChanged(nameof(Text3));
            this.OnPropertyChanged(nameof(Preview));
            OnPropertyChanged(nameof(FrameHeight));
            OnPropertyChanged(nameof(RequestedHeight));
            OnPropertyChanged(nameof(IsAddButton));
            OnPropertyChanged(nameof(ShowLabel));
            OnPropertyChanged(nameof(LabelText));
            OnPropertyChanged(nameof(BorderColor));
        }

        /// <summary>
        /// Returns the attachment only for attachment cells; comment rows also carry Data but get
        /// null here.
        /// </summary>
        public Attachment GetAttachmentData()
        {
            if (this.Data != null && this.CellType == RequestLineType.Attachment)
            {
                return this.Data;
            }

            return null;
        }

        /// <summary>
        /// Returns the comment payload of a comment row, or null when there is no data or the
        /// payload is not a Comment.
        /// </summary>
        public EvdaVex.GlobalValues.JSONModels.Comment GetCommentData()
        {
            if (this.Data != null && this.CellType == RequestLineType.Comment)
            {
                if (this.Data.Data is EvdaVex.GlobalValues.JSONModels.Comment comment)
                {
                    return comment;
                }
            }

            return null;
        }
    }
}
