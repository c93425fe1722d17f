/*
 * Wraps a payload under a "data" key; the implicit conversion lets actions return a bare value
 * where a DataResponse is declared.
 */
namespace Sitecore.CymeVex.Client.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class DataResponse<T>
    {
        public DataResponse()
        {

        }

        public DataResponse(T data)
        {
            this.Data = data;
        }
    
        [DataMember(Name = "data")]
        public T Data { get; set; }

        public static implicit operator DataResponse<T>(T data)
        {
            return new DataResponse<T>(data);
        }
    }
}
