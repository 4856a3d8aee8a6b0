/*
 * A plain data holder for one API log message: a type name and integer status, plus an optional
 * API id, code, parameter and result. Each constructor sets a longer run of these fields, and any
 * field it does not take stays null.
 */
namespace CALDATIX.System.DataAccess
{
    public class API_LogMsg
    {
        public string typename { get; set; }
        public int status { get; set; }
        public string ApiID { get; set; }
        public string ApiCode { get; set; }
        /// <summary>
        /// ApiParam and ApiResult are typed object, so a caller can assign any value through the
        /// setters, although the constructors below only pass strings.
        /// </summary>
        public object ApiParam { get; set; }
        public object ApiResult { get; set; }

        public API_LogMsg() { }
        public API_LogMsg(string _typename, int _status)
        {
            this.typename = _typename;
            this.status = _status;
        }
        /// <summary>
        /// ApiID and ApiCode stay null with this overload, so a log built this way carries only a
        /// parameter and a result.
        /// </summary>
        public API_LogMsg(string _typename, int _status, string _ApiParam, string _ApiResult)
        {
            this.typename = _typename;
            this.status = _status;
            this.ApiParam = _ApiParam;
            this.ApiResult = _ApiResult;
        }
        public API_LogMsg(string _typename, int _status, string _ApiID, string _ApiParam, string _ApiResult)
        {
            this.typename = _typename;
            this.status = _status;
            this.ApiID = _ApiID;
            this.ApiParam = _ApiParam;
            this.ApiResult = _ApiResult;
        }
        public API_LogMsg(string _typename, int _status, string _ApiID, string _ApiCode, string _ApiParam, string _ApiResult)
        {
            this.typename = _typename;
            this.status = _status;
            this.ApiID = _ApiID;
            this.ApiCode = _ApiCode;
            this.ApiParam = _ApiParam;
            this.ApiResult = _ApiResult;
        }
    }
}
