/*
 * Base for components placed in an IO module. It holds an observable parameter list and a
 * localization table, and reaches its adapter through the owning IO. IO is assigned through the
 * internal interface, and NA dereferences IO, so IO must be set before NA is read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.SolmetorParam;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;

namespace IOGuide2.Core.Models
{
    public abstract class Component : SolmetorModelBase, IComponentInternal, IHasParameter, ILocalizable
    {
        public SolmetorNA NA => IO.NA;
        public SolmetorIO IO { get; internal set; }
        SolmetorIO IComponentInternal.IO { get => IO; set => IO = value; }

        /// <summary>
        /// コンポーネントを初期化します。
        /// </summary>
        public abstract void Init();
        public abstract void SetCommPorts(ICommPort commPort);
        public abstract void Localize(ILocalizeConverter converter);
        public ObservableCollection<IParam> Parameters { get; }

        /// <summary>
        /// ローカライズテーブルを取得します。
        /// </summary>
        public LocalizeTable LocalizeTable { get; }

        public Component()
        {
            Parameters = new ObservableCollection<IParam>();
            LocalizeTable = new LocalizeTable();
        }

        /// <summary>
        /// Returns the live Parameters collection itself, so later changes to it show through the
        /// returned sequence.
        /// </summary>
        public IEnumerable<IParam> GetParameters()
        {
            return this.Parameters;
        }
    }
}
