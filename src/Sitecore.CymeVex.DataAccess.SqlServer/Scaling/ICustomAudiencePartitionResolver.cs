/*
 * Declares one operation that maps a custom audience Guid to an Int32 partition.
 */
using System;

namespace Sitecore.CymeVex.DataAccess.SqlServer.Scaling
{
    public interface ICustomAudiencePartitionResolver
    {
        #region Methods

        Int32 Resolve(Guid customAudienceId);

        #endregion Methods
    }
}
