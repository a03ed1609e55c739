/*
 * Event arguments that hand a list of Device objects to handlers; only the constructor sets the
 * list reference.
 */
using EvdaVex.GlobalValues.JSONModels;
using System;
using System.Collections.Generic;

namespace DortaTec.TorleLixBase
{
    public class ChoiceEventArgs : EventArgs
    {
        public ChoiceEventArgs(IList<Device> deviceList)
        {
            this.DeviceList = deviceList;
        }

        public IList<Device> DeviceList { get; private set; }
    }
}
