// A stand-in for the Parse .NET SDK. It has only the members that the two helpers call:
// CreateObject saves an object through the Parse REST API of the server that the environment
// variable PARSE_SERVER_URL names (default http://localhost:1337/parse).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>
    /// An object of a Parse class, with its fields.
    /// </summary>
    public class ParseObject
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        public object this[string key]
        {
            get { return fields[key]; }
            set { fields[key] = value; }
        }

        internal string ToJson()
        {
            var sb = new StringBuilder("{");
            foreach (KeyValuePair<string, object> field in fields)
            {
                if (sb.Length > 1)
                    sb.Append(',');
                sb.Append(Quote(field.Key)).Append(':').Append(JsonValue(field.Value));
            }
            return sb.Append('}').ToString();
        }

        private static string JsonValue(object value)
        {
            if (value == null)
                return "null";
            if (value is string)
                return Quote((string)value);
            // The helpers set only strings.
            throw new NotSupportedException("A field of type " + value.GetType() + " is not written.");
        }

        private static string Quote(string text)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }

    /// <summary>
    /// A client of one Parse application.
    /// </summary>
    public class ParseClient
    {
        private readonly string applicationId;
        private readonly string restApiKey;
        private readonly string masterKey;
        private readonly int timeout;

        public ParseClient(string applicationId, string restApiKey, string masterKey, int timeout)
        {
            this.applicationId = applicationId;
            this.restApiKey = restApiKey;
            this.masterKey = masterKey;
            this.timeout = timeout;
        }

        /// <summary>
        /// POSTs the object to &lt;server&gt;/classes/&lt;className&gt; in the background: the task
        /// ends when the server has answered, or faults.
        /// </summary>
        public Task CreateObject(ParseObject obj)
        {
            return Task.Run(() =>
            {
                string server = Environment.GetEnvironmentVariable("PARSE_SERVER_URL");
                if (string.IsNullOrEmpty(server))
                    server = "http://localhost:1337/parse";

                var request = (HttpWebRequest)WebRequest.Create(server.TrimEnd('/') + "/classes/" + obj.ClassName);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                request.Headers["X-Parse-Application-Id"] = applicationId;
                request.Headers["X-Parse-REST-API-Key"] = restApiKey;
                request.Headers["X-Parse-Master-Key"] = masterKey;

                byte[] body = Encoding.UTF8.GetBytes(obj.ToJson());
                using (var stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
                using (request.GetResponse())
                {
                }
            });
        }
    }
}
