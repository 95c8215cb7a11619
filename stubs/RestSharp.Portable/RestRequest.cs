// Stand-in for RestSharp.Portable (Core): the request, parameter and response types the Easy Projects
// and Redmine clients use, written from their calls. RestClient.cs sends them through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace RestSharp.Portable
{
    /// <summary>HTTP verbs; the callers write both GET and Get.</summary>
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
        Get = GET,
        Post = POST
    }

    /// <summary>Where a parameter goes: GetOrPost is the query of a GET/DELETE and the form of a POST/PUT.</summary>
    public enum ParameterType
    {
        GetOrPost,
        QueryString,
        HttpHeader,
        RequestBody
    }

    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public ParameterType Type { get; set; }
        public string ContentType { get; set; }
        public bool ValidateOnAdd { get; set; } = true;

        internal string FileName { get; set; }
    }

    public class RestRequest
    {
        public RestRequest(string resource, Method method = Method.GET)
        {
            Resource = resource;
            Method = method;
        }

        public string Resource { get; set; }
        public Method Method { get; set; }
        public IList<Parameter> Parameters { get; } = new List<Parameter>();

        public RestRequest AddParameter(Parameter parameter)
        {
            Parameters.Add(parameter);
            return this;
        }

        public RestRequest AddParameter(string name, object value, ParameterType type = ParameterType.GetOrPost)
        {
            return AddParameter(new Parameter { Name = name, Value = value, Type = type });
        }

        public RestRequest AddQueryParameter(string name, object value)
        {
            return AddParameter(name, value, ParameterType.QueryString);
        }

        public RestRequest AddOrUpdateQueryParameter(string name, object value)
        {
            foreach (var old in Parameters.Where(p => p.Type == ParameterType.QueryString && p.Name == name).ToList())
                Parameters.Remove(old);
            return AddQueryParameter(name, value);
        }

        public RestRequest AddHeader(string name, string value)
        {
            return AddParameter(name, value, ParameterType.HttpHeader);
        }

        /// <summary>The object goes as the JSON body.</summary>
        public RestRequest AddBody(object body)
        {
            return AddParameter(new Parameter { Value = body, Type = ParameterType.RequestBody, ContentType = "application/json" });
        }

        /// <summary>The object goes as the JSON body (the Redmine client's name for AddBody).</summary>
        public RestRequest AddJsonBody(object body)
        {
            return AddBody(body);
        }

        /// <summary>The stream goes as a part of a multipart/form-data body.</summary>
        public RestRequest AddFile(string name, Stream stream, string fileName, string contentType)
        {
            return AddParameter(new Parameter { Name = name, Value = stream, FileName = fileName, ContentType = contentType, Type = ParameterType.GetOrPost });
        }
    }

    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }
        string ContentType { get; }
        byte[] RawBytes { get; }
        IEnumerable<KeyValuePair<string, IEnumerable<string>>> Headers { get; }
    }

    public interface IRestResponse<T> : IRestResponse
    {
        T Data { get; }
    }

    /// <summary>Turns a response body into an object (RestClient.ContentHandlers, by media type).</summary>
    public interface IDeserializer
    {
        T Deserialize<T>(IRestResponse response);
    }
}
