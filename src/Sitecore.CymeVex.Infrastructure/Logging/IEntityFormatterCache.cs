/*
 * Contract for storing, retrieving and checking IEntityFormatter instances keyed by a Type.
 */
using System;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public interface IEntityFormatterCache
    {
        IEntityFormatter Get(Type type);

        void Set(Type type, IEntityFormatter entityFormatter);

        bool Exists(Type type);
    }
}
