/*
 * Collection of the components owned by one IO module. It is built on a hierarchical collection
 * whose hooks here set each component's IO to the owner and clear it back to null. Init
 * initializes every component in collection order.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Collections;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using System.Collections.Specialized;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// IOのコンポーネントスロットクラスです。
    /// </summary>
    public class ComponentSlot : HierarchicalObservableCollection<SolmetorIO, IComponent>
    {
        /// <summary>
        /// オブジェクトの言語毎の名前を取得します。
        /// </summary>
        [JsonIgnore]
        public string Name => SingletonBase<LanguageManager>.This.UI?["Model.ComponentSlot.Name"];

        /// <summary>
        /// 指定したコンポーネントをスロットとしたインスタンスを初期化します。
        /// </summary>
        /// <param name="owner">所有コンポーネント</param>
        public ComponentSlot(SolmetorIO owner) : base(owner) { }

        public void Init()
        {
            foreach (var item in this)
            {
                item.Init();
            }
        }

        protected override bool CheckParent(IComponent item)
        {
            // Reports true only while the component has no IO yet.
            return (item.IO == null);
        }

        /// <summary>
        /// Written through IComponentInternal because Component exposes the IO setter only
        /// internally.
        /// </summary>
        protected override void ResetParent(IComponent item)
        {
            (item as IComponentInternal).IO = null;
        }

        protected override void SetParent(IComponent item)
        {
            (item as IComponentInternal).IO = this.Owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {

            base.OnCollectionChanged(e);
        }
    }
}
