using System;
using System.Runtime.Serialization;
using System.Text;

namespace DorvaLix.Core
{
    /// <summary>
    /// Represents an extension to Exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Gets the message of the exception as well as all inner exceptions.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string ToStringAll(this Exception ex, string separator = "\n")
        {
            // Messages run outermost first. Each inner message is added with the separator.
            var sb = new StringBuilder(ex.Message);
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                sb.AppendToken(inner.Message, separator);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Exception thrown when a requested runtime type cannot be found
    /// </summary>
    [Serializable]
    public class RuntimeTypeNotFoundException : Exception
    {
        /// <summary>
        /// Stored as given, possibly null. TypeName maps null to an empty string, and the message
        /// shows "UNKNOWN".
        /// </summary>
        private readonly string _typeName;
        
        /// <summary>
        /// Gets the name of the type that was not found.
        /// </summary>
        public string TypeName => this._typeName ?? string.Empty;

        /// <summary>
        /// Initializes a new instance of the RuntimeTypeNotFoundException class.
        /// </summary>   
        /// <param name="typeName"></param>     
        public RuntimeTypeNotFoundException(string typeName)
            : base($"Runtime type {typeName ?? "UNKNOWN"} not found.")
        {
            this._typeName = typeName;
        }

        /// <summary>
        /// Required by exception definition... sets serialization info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
