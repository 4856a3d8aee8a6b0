// Stand-in for the V+ web service SDK (VSetSDK): the request and response of each method.
namespace VSetSDK
{
    /// <summary>A V+ request: its data is the JSON of the entities the method takes.</summary>
    public abstract class VSetRequest
    {
        public string Data { get; set; }
    }

    /// <summary>A V+ answer: code "0" when taken, else msg says why; postValues is what was posted.</summary>
    public abstract class VSetResponse
    {
        public string code { get; set; }
        public string msg { get; set; }
        public string postValues { get; set; }

        /// <summary>The reason the service gave.</summary>
        public string GetErrMsg() { return msg; }
    }

    public class changegoodnosflagRequest : VSetRequest { }
    public class changegoodnosflagResponse : VSetResponse { }
    public class uploadgoodsReques : VSetRequest { }
    public class uploadgoodsResponse : VSetResponse { }
    public class uploaddepartmentRequest : VSetRequest { }
    public class uploaddepartmentResponse : VSetResponse { }
    public class uploademployeeRequest : VSetRequest { }
    public class uploademployeeResponse : VSetResponse { }
    public class sendorderf100Request : VSetRequest { }
    public class sendorderf100Respone : VSetResponse { }
    public class receiveorderf100Request : VSetRequest { }
    public class receiveorderf100Respone : VSetResponse { }
    public class cancelorderf100Request : VSetRequest { }
    public class cancelorderf100Respone : VSetResponse { }
}
