/*
 * Contract that turns an arbitrary object into a string for log entries.
 */
namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public interface IEntityFormatter
    {
        string FormatEntity(object entity);
    }
}
