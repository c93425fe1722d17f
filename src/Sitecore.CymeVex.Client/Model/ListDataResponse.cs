/*
 * One page of results serialized as data, hasMoreData and pageNumber, so a caller can keep
 * requesting the next page while hasMoreData is true. The page number is echoed back exactly as
 * the caller sent it.
 */
namespace Sitecore.CymeVex.Client.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class ListDataResponse<T>
    {
        public ListDataResponse()
        {
            
        }

        public ListDataResponse(IEnumerable<T> data, bool hasMoreData, int pageNumber)
        {
            this.Data = data;
            this.HasMoreData = hasMoreData;
            this.PageNumber = pageNumber;
        }
    
        [DataMember(Name = "data")]
        public IEnumerable<T> Data { get; set; }

        [DataMember(Name = "hasMoreData")]
        public bool HasMoreData { get; set; }

        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; set; }
    }
}
