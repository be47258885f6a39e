using System;

namespace garlanix.hidppio.errors
{
    /// <summary>
    /// The device answered a request with an error report (HID++ 2.0 or 1.0). Request and
    /// Response hold the two reports as hex bytes.
    /// </summary>
    public class ResponseError : Exception
    {
        public int ErrorCode { get; }

        public string Request { get; }

        public string Response { get; }

        /// <summary>
        /// True for a HID++ 1.0 error report (receivers and old devices), false for HID++ 2.0.
        /// </summary>
        internal bool IsProtocol10 { get; }

        public ResponseError(int errorCode, byte[] request, byte[] response)
            : base(response[0] == 0x10 ? string.Format("HID++ 1.0 error {0}", errorCode) : string.Format("HID++ error {0} ({1})", errorCode, Describe(errorCode)))
        {
            IsProtocol10 = response[0] == 0x10;
            ErrorCode = errorCode;
            Request = BitConverter.ToString(request).Replace('-', ' ');
            Response = BitConverter.ToString(response).Replace('-', ' ');
        }

        private static string Describe(int errorCode)
        {
            switch (errorCode)
            {
                case 1: return "unknown";
                case 2: return "invalid argument";
                case 3: return "out of range";
                case 4: return "hardware error";
                case 6: return "invalid feature index";
                case 7: return "invalid function";
                case 8: return "busy";
                case 9: return "unsupported";
                default: return "error";
            }
        }
    }
}
