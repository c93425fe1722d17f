/*
 * Contract that picks the IEntityFormatter for a given Type; LogManager calls it.
 */
using System;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public interface IEntityFormatterMapper
    {
        IEntityFormatter GetEntityFormatter(Type type);
    }
}
