/*
 * Writes the parameter through the base provider with its comm info narrowed to length 2 at the
 * same address. The original comm info is restored in finally, even if the write throws. The
 * parameter is then read back using that original comm info.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Common.SolmetorParam;
using Common.SolmetorParam.CommInfos;

namespace IOGuide2.Core.Models;

public class TempTimeParamCommandProvider : TempParamCommandProvider
{
    public TempTimeParamCommandProvider(ICommParam commParam) : base(commParam, false)
    {

    }
    public override async Task InternalWriteAsync(ICommParam commParam, CancellationToken cancellationToken)
    {
        IModbusCommInfo commInfo = (IModbusCommInfo)commParam.CommInfo;
        try
        {
            commParam.CommInfo = (ICommInfo)commInfo.Clone(address: commInfo.Address, length: 2);
            await base.InternalWriteAsync(commParam, cancellationToken);
        }
        finally
        {
            commParam.CommInfo = commInfo;
        }

        await InternalReadAsync(commParam, cancellationToken);
    }
}
