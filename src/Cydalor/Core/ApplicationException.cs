namespace Cydalor.Core
{
    /// <summary>
    /// An error of the framework; the message starts with a dotted code such as
    /// "Services.ServiceNotRegistered".
    /// </summary>
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string code, string message) : base(code + ": " + message)
        {
        }
    }
}
