/*
 * Holds one display record for a facility device, filled in a single step by the static CreateItem
 * factory because every stored property has a private setter. Line1 to Line3 re-expose name, type
 * and machine number as three text rows. LineBackground picks a color from the application
 * resources by device type. ToString joins the three lines and the front image into one
 * semicolon-separated string.
 */
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues;
using Xamarin.Forms;

namespace DortaTec.Models
{
    public class FacilityItem
    {
        public string ParentId { get; private set; }
        public string DeviceId { get; private set; }
        public string DeviceName { get; private set; }
        public string TypeName { get; private set; }
        public string MachineNumber { get; private set; }
        public int State { get; private set; }
        public Enumerations.DeviceType DeviceType { get; private set; }
        /// <summary>
        /// Line1 to Line3 have no storage of their own; each read returns the current DeviceName,
        /// TypeName and MachineNumber.
        /// </summary>
        public string Line1
        {
            get => DeviceName;
        }
        public string Line2
        {
            get => TypeName;
        }
        public string Line3
        {
            get => MachineNumber;
        }
        public Color LineBackground
        {
            get
            {
                // Box devices get the resource ZENVARELGrey20 and every other type gets
                // ZENVARELBackground; the lookup and the cast to Color run on every read, not once
                // at creation.
                if (DeviceType == Enumerations.DeviceType.Box)
                    return (Color)ResourceContainer.AppResources["ZENVARELGrey20"];
                else
                    return (Color)ResourceContainer.AppResources["ZENVARELBackground"];
            }
        }

        public ImageSource FrontImage { get; private set; }

        public bool HasNoContract { get; private set; }
        public bool HasNotAllCompliance { get; private set; }
        public bool TechnicanConnected { get; private set; }
        public bool HasRequests { get; private set; }

        public string ProductionStateImage { get; private set; }

        public int DeviceCounter { get; private set; }

        /// <summary>
        /// frontImage is stored as FrontImage. All other arguments are copied as given, with no
        /// checks.
        /// </summary>
        public static FacilityItem CreateItem(string parent,string id, string name, string type, string number, int state, Enumerations.DeviceType deviceType, 
                     ImageSource frontImage, bool hasNoContract, bool hasNotAllCompliances, bool hasRequests, bool technicanConnected, string productionStateImage, int deviceCounter)
        {
            // The signature lists hasRequests before technicanConnected, so callers pass them in
            // that order even though they are assigned the other way round below.
            FacilityItem item=new FacilityItem();
            item.ParentId = parent;
            item.DeviceId = id;
            item.DeviceName = name;
            item.TypeName = type;
            item.MachineNumber = number;
            item.DeviceType = deviceType;
            item.State = state;
            item.FrontImage = frontImage;
            item.HasNoContract = hasNoContract;
            item.HasNotAllCompliance = hasNotAllCompliances;
            item.TechnicanConnected = technicanConnected;
            item.HasRequests = hasRequests;
            item.ProductionStateImage = productionStateImage;
            item.DeviceCounter = deviceCounter;
            return item;
        }


        public override string ToString()
        {
            // Name A, type B and number C give A;B;C; followed by the front image's own text.
            return Line1 + ";" + Line2 + ";" + Line3 + ";" + FrontImage.ToString();
        }
    }
}
