/*
 * The tree the main window shows: the manager at the root, its interfaces below it and each
 * interface's requests below that. The children are the live lists, so the rows follow them.
 */
using System.Collections;
using BootpServer.Managers;
using Common.Controls.TreeGridControl;

namespace BootpServer.Models
{
	public class BootpTreeModel : TreeModel<BootpManager>
	{
		public BootpTreeModel(BootpManager root) : base(root)
		{
		}

		public override IEnumerable GetChildren(object parent)
		{
			if (parent is BootpManager manager)
				return manager.BootpInterfaces;

			if (parent is BootpInterface bootpInterface)
				return bootpInterface.Requests;

			return null;
		}
	}
}
