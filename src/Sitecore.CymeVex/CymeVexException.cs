/*
 * Defines the add-in's base exception and a subclass for when a Komfo client's custom audience
 * count exceeds its maximum. Both follow the standard exception constructor set, including the
 * serialization constructor, so instances can cross serialization boundaries.
 */
using System;
using System.Runtime.Serialization;

namespace Sitecore.CymeVex
{
    [Serializable]
    public class CymeVexException : Exception
    {
        public CymeVexException()
        {
        }

        public CymeVexException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception's message becomes this exception's message, so inner must be
        /// non-null; a null argument throws NullReferenceException while the base call's arguments
        /// are evaluated.
        /// </summary>
        public CymeVexException(Exception inner)
            : base(inner.Message, inner)
        {
        }

        public CymeVexException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected CymeVexException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class CustomAudiencesCountExceedsMaxValueException : CymeVexException
    {
        protected const string CustomAudiencesCountExceedsMaxValueMessage =
            "The custom audiences count exceeds the maximum value";

        protected const string CustomAudiencesCountExceedsMaxValueMessageFormat =
            "The custom audiences count for the Komfo client {0} exceeds the maximum value";

        /// <summary>
        /// Uses the generic message with no client identifier.
        /// </summary>
        public CustomAudiencesCountExceedsMaxValueException()
            : this(CustomAudiencesCountExceedsMaxValueMessage)
        {
        }

        public CustomAudiencesCountExceedsMaxValueException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The client Guid is formatted with the invariant culture into the client-specific
        /// message.
        /// </summary>
        public CustomAudiencesCountExceedsMaxValueException(Guid komfoClientId)
            : base(
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    CustomAudiencesCountExceedsMaxValueMessageFormat, komfoClientId))
        {
        }

        /// <summary>
        /// Wraps the inner exception under the generic message rather than the inner's own message.
        /// </summary>
        public CustomAudiencesCountExceedsMaxValueException(Exception inner)
            : base(CustomAudiencesCountExceedsMaxValueMessage, inner)
        {
        }

        public CustomAudiencesCountExceedsMaxValueException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected CustomAudiencesCountExceedsMaxValueException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
