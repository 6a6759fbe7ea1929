/*
 * Holds a copied value together with the repository value and revision of the module it came from,
 * and rejects a null for any of the three. CanPaste allows a paste only into a non-null module
 * whose repository value and revision both compare equal with ==.
 */
using System;

using IOGuide2.Core.Models;

namespace IOGuide2.Models;

internal class CopyValue
{
    public IRepositoryValue RepositoryValue { get; }
    public CompatibleRevision CompatibleRevision { get; }
    public object Value { get; }

    public CopyValue(IRepositoryValue repositoryValue, CompatibleRevision compatibleRevision, object value)
    {
        RepositoryValue = repositoryValue ?? throw new ArgumentNullException(nameof(repositoryValue));
        CompatibleRevision = compatibleRevision ?? throw new ArgumentNullException(nameof(compatibleRevision));
        Value = value ?? throw new ArgumentNullException(nameof(value));
    }

    public bool CanPaste(ISolmetorModule? module)
    {
        return module is not null
            && RepositoryValue == module.RepositoryValue
            && CompatibleRevision == module.CompatibleRevision;
    }
}
