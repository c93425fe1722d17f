using System.Collections.Generic;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    /// <summary>
    /// Provides methods for message and user formatting, used for logging in 
    /// <see cref="LogProvider" /> and <see cref="LogManager"/>.
    /// </summary>
    public interface ILogMessageFormatter
    {
        /// <summary>
        /// Formats the message, taking into account current Sitecore user. 
        /// Usually the message will look like 'sitecore\admin: message'.
        /// If the user is the same as default Sitecore user ('Extranet/Anonymous'), 
        /// user part won't be added to the message (which will result in clearer 
        /// message, without 'Extranet/Anonymous').
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns><paramref name="message"/> formatted message.</returns>
        string FormatMessage(string message);

        /// <summary>
        /// Formats the message, taking into account current username.
        /// Usually the message will look like 'sitecore\admin: message'.
        /// If the user is the same as default Sitecore user ('Extranet/Anonymous'), 
        /// user part won't be added to the message (which will result in clearer 
        /// message, without 'Extranet/Anonymous').
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="userName">The username.</param>
        /// <returns><paramref name="message"/> formatted message</returns>
        string FormatMessage(string message, string userName);

        /// <summary>
        /// Formats the message with passed object representation, taking into 
        /// account current Sitecore user. Usually the message will look like 
        /// 'sitecore\admin: message {JSON-representation}'.
        /// If the user is the same as default Sitecore user ('Extranet/Anonymous'), 
        /// user part will be removed from the message (which will result in clearer 
        /// message, without 'Extranet/Anonymous').
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="objectRepresentation">
        /// The object representation - typically this is JSON-serialized object.
        /// </param>
        /// <returns><paramref name="message"/> formatted with passed object</returns>
        string FormatMessageWithObject(string message, string objectRepresentation);

        /// <summary>
        /// Formats the message with passed object representation, taking into 
        /// account current username. Usually the message will look like 
        /// 'sitecore\admin: message [object_1,object_2,object_3]'.
        /// If the user is the same as default Sitecore user ('Extranet/Anonymous'), 
        /// user part will be removed from the message (which will result in clearer 
        /// message, without 'Extranet/Anonymous').
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="objectRepresentation">
        /// The object representation - typically this is JSON-serialized object.
        /// </param>
        /// <param name="userName">The username.</param>
        /// <returns><paramref name="message"/> formatted with passed object</returns>
        string FormatMessageWithObject(string message, string objectRepresentation, string userName);

        /// <summary>
        /// Formats the message with passed enumerable, taking into account current 
        /// Sitecore user. Usually the message will look like 
        /// 'sitecore\admin: message [{"Prop1":"23"},{"Prop1":"10"}]'
        /// If the user is the same as default Sitecore user ('Extranet/Anonymous'), 
        /// user part will be removed from the message (which will result in clearer 
        /// message, without 'Extranet/Anonymous').
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="objectsEnumerable">
        /// The objects enumerable - string representations of the objects in enumerable,
        /// usually JSON-serialized objects.
        /// </param>
        /// <returns><paramref name="message" /> formatted with passed enumerable</returns>
        string FormatMessageWithEnumerable(string message, IEnumerable<string> objectsEnumerable);

        /// <summary>
        /// Formats the message with passed enumerable, taking into account current username.
        /// Usually the message will look like 
        /// 'sitecore\admin: message [{"Prop1":"23"},{"Prop1":"10"}]'
        /// If the user is the same as default Sitecore user ('Extranet/Anonymous'), 
        /// user part will be removed from the message (which will result in clearer 
        /// message, without 'Extranet/Anonymous').
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="objectsEnumerable">
        /// The objects enumerable - string representations of the objects in enumerable,
        /// usually JSON-serialized objects.
        /// </param>
        /// <param name="userName">The username.</param>
        /// <returns><paramref name="message" /> formatted with passed enumerable</returns>
        string FormatMessageWithEnumerable(string message, IEnumerable<string> objectsEnumerable, string userName);
    }
}
