// Stand-in for the maker's platform (Cloud.Public): the attribute that names a BL class or an API method.
using System;

namespace Cloud.Public
{
    /// <summary>
    /// Marks a business class (one argument: its title) or an API method (the API name the
    /// gateway dispatches by, then its title). Written both as ApiAttr and ApiAttrAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class ApiAttrAttribute : Attribute
    {
        /// <summary>The API name; for a class, its title.</summary>
        public string Name { get; }
        /// <summary>The title of the API.</summary>
        public string Title { get; }

        public ApiAttrAttribute(string name) : this(name, name) { }

        public ApiAttrAttribute(string name, string title)
        {
            Name = name;
            Title = title;
        }
    }
}

namespace Cloud.Public.Entity
{
    /// <summary>
    /// A message meant for the caller: raised by ShowRaiseMessage and the checks, reported by the
    /// gateway as a failed call with this message.
    /// </summary>
    public class ResultException : Exception
    {
        public ResultException(string message) : base(message) { }
        public ResultException(string message, Exception inner) : base(message, inner) { }
    }
}
