// Stand-in for PostSharp.Extensibility (PostSharp): aspect usage and the messages of aspect validation.
using System;
using System.Reflection;
using System.Collections.Generic;

namespace PostSharp.Extensibility
{
    [Flags]
    public enum MulticastTargets
    {
        Method = 1
    }

    /// <summary>
    /// Where an aspect may be applied; the weaver applies aspects to methods only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class MulticastAttributeUsageAttribute : Attribute
    {
        public MulticastAttributeUsageAttribute(MulticastTargets validOn)
        {
            this.ValidOn = validOn;
        }

        public MulticastTargets ValidOn { get; }

        public bool AllowMultiple { get; set; }

        public bool PersistMetaData { get; set; }
    }

    public enum SeverityType
    {
        Error
    }

    /// <summary>
    /// The code element a message is about.
    /// </summary>
    public sealed class MessageLocation
    {
        private readonly string name;

        private MessageLocation(string name)
        {
            this.name = name;
        }

        public static MessageLocation Of(MethodBase method)
        {
            return new MessageLocation(method.DeclaringType.FullName + "." + method.Name);
        }

        public override string ToString()
        {
            return this.name;
        }
    }

    /// <summary>
    /// Messages of aspect validation, written to standard error; errors fail the weaving.
    /// </summary>
    public static class Message
    {
        internal static readonly List<string> Errors = new List<string>();

        public static void Write(MessageLocation location, SeverityType severity, string messageId, string messageFormat, params object[] args)
        {
            var text = string.Format("{0}: {1} {2}: {3}", location, severity.ToString().ToLowerInvariant(), messageId, string.Format(messageFormat, args));
            Console.Error.WriteLine(text);
            Errors.Add(text);
        }
    }
}
