/*
 * Shared holder for the service request list, reached through a lazily created Instance that its
 * setter or ImportData can replace. The field keeps the order the list was set in, while the
 * Requests getter builds a new sorted copy on every read.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvdaVex.GlobalValues.DataModel
{
    public class RequestsRoot : RootStatusBase<RequestsRoot>
    {
        private IList<Request> requests = new List<Request>();

        private RequestsRoot() { }

        public static RequestsRoot Instance
        {
            get
            {
                if (instance==null)
                    instance = new RequestsRoot();
                return instance;
            }
            set { instance = value; }
        }

        [JsonProperty("requests")]
        public IList<Request> Requests
        {
            get
            {
                // Keys are a 14-character local start timestamp followed by the Id, so string
                // order follows time order. The reversed comparer puts the newest request first. A
                // request with no start time gets DateTime.MinValue and sorts last. An identical
                // key makes SortedList.Add throw.
                var sortedRequests = new SortedList<string, Request>(Comparer<string>.Create((x, y) => y.CompareTo(x)));
                foreach (var item in requests)
                {
                    //Diese spezielle Zeile stellt die richtige Reihenfolge an Anfragen sicher.
                    sortedRequests.Add(item.StartDateTime.ToString("yyyyMMddHHmmss") + item.Id, item);
                }
                return sortedRequests.Values;
            }
            set { requests = value; }
        }

        public string IdClicked { get; set; }
    }
}
