/*
 * Describes one adapter's Modbus RTU connection: COM port, node address and serial settings. Each
 * setting lives in a property object listed in Properties so it can be edited as a parameter. The
 * plain ComPort, NodeAddress and SerialSetting properties read and write those objects' RawValue
 * and are what JSON stores; the serializer ignores the property objects themselves. Comparison
 * methods check another bus against this bus's node range, against the serial settings of the same
 * port, and for overlap. DeepCopy round-trips the bus through JSON.
 */
using System;
using Common.SolmetorParam;
using Common.SolmetorParam.CommBus;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Properties;
using IOGuide2.Core.Utilities;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// ModbusRTUの通信バス構成設定
    /// </summary>
    public class RTUCommBus : IModbusCommBus
    {
        /// <summary>
        /// 深いコピーを作成します。
        /// </summary>
        IModbusCommBus IModbusCommBus.DeepCopy() => DeepCopy();

        #region Constructor

        /// <summary>
        /// 通信バス種別を取得します。
        /// </summary>
        public CommBusType BusType => CommBusType.ModbusRTU;

        /// <summary>
        /// ノード範囲を取得します。
        /// </summary>
        public NodeRange NodeRange { get; }

        /// <summary>
        /// 表示名を取得を取得します。
        /// </summary>
        public string Description =>
            (SingletonBase<LanguageManager>.This.UI?.Format("Model.CommBus.RTU.DescriptionFormat"
                , this.ComPort, this.NodeAddress));

        /// <summary>
        /// パラメータ通信情報を取得します。
        /// </summary>
        public ISpecParam[] Properties { get; }

        /// <summary>
        /// COMポート番号を取得または設定します。
        /// </summary>
        public int ComPort
        {
            // Backed by COMPortProperty, so the plain value and its editable parameter always hold
            // the same number.
            get => COMPortProperty.RawValue;
            set => COMPortProperty.RawValue = value;
        }

        /// <summary>
        /// ノードアドレスを取得または設定します。
        /// </summary>
        public byte NodeAddress
        {
            get => NodeAddressProperty.RawValue;
            set => NodeAddressProperty.RawValue = value;
        }

        /// <summary>
        /// シリアル設定を取得または設定します。
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public SerialSetting SerialSetting
        {
            get => SerialSettingProperty.RawValue;
            set => SerialSettingProperty.RawValue = value;
        }

        /// <summary>
        /// COMポートの数値情報を取得または設定します。
        /// </summary>
        [JsonIgnore]
        public COMPortProperty COMPortProperty { get; set; }

        /// <summary>
        /// ノードアドレスの数値情報を取得または設定します。
        /// </summary>
        [JsonIgnore]
        public NodeAddressProperty NodeAddressProperty { get; set; }

        /// <summary>
        /// シリアル設定の数値情報を取得または設定します。
        /// </summary>
        [JsonIgnore]
        public SerialSettingProperty SerialSettingProperty { get; }

        /// <summary>
        /// シリアル設定を初期化します。
        /// </summary>
        public RTUCommBus(NodeRange nodeRange, SerialSetting serialSetting)
        {
            NodeRange = nodeRange;

            COMPortProperty = new COMPortProperty();
            // The node address parameter is built with the same range that Validate checks
            // against.
            NodeAddressProperty = new NodeAddressProperty(nodeRange);
            SerialSettingProperty = new SerialSettingProperty();

            Properties = new ISpecParam[]
            {
                COMPortProperty,
                NodeAddressProperty,
                SerialSettingProperty,
            };

            // Assigned last because the setter writes into SerialSettingProperty, which must
            // already exist.
            SerialSetting = serialSetting;
        }
        #endregion

        #region Member Methods

        /// <summary>
        /// 現在の通信バスを更新します。
        /// </summary>
        public bool Update(IModbusCommBus commBus)
        {
            // Copies only when the other bus is RTU and its node address lies within this bus's
            // NodeRange. Otherwise nothing changes and false is returned.
            if (Validate(commBus) && commBus is RTUCommBus rtuCommBus)
            {
                ComPort = rtuCommBus.ComPort;
                NodeAddress = rtuCommBus.NodeAddress;
                SerialSetting = rtuCommBus.SerialSetting;
                return true;
            }
            return false;
        }

        public bool IsOverlapped(IModbusCommBus commBus)
        {
            if (commBus is RTUCommBus rtuCommBus)
            {
                // Two RTU buses overlap only when both port and address match: COM3 node 5 against
                // COM3 node 5 overlaps, but COM3 node 6 does not. A bus of another type never
                // overlaps.
                return (ComPort == rtuCommBus.ComPort &&
                        NodeAddress == rtuCommBus.NodeAddress);
            }
            return false;
        }

        public bool ValidateSerialSetting(IModbusCommBus commBus)
        {
            if (commBus is RTUCommBus rtuCommBus)
            {
                // Buses on the same COM port must share serial settings. The same port with
                // different settings returns false; a different port or a non-RTU bus returns
                // true.
                if ((ComPort == rtuCommBus.ComPort) &&
                    SerialSetting != rtuCommBus.SerialSetting)
                    return false;
            }
            return true;
        }

        public bool Validate(IModbusCommBus commBus)
        {
            if (commBus is RTUCommBus rtuCommBus)
            {
                // Inclusive range check on the other bus's address. With Min 1 and Max 31, address
                // 0 fails, and 1 and 31 both pass; a non-RTU bus always fails.
                return ((rtuCommBus.NodeAddress <= this.NodeRange.Max) &&
                        (rtuCommBus.NodeAddress >= this.NodeRange.Min));
            }
            return false;
        }

        /// <summary>
        /// 深いコピーを作成します。
        /// </summary>
        /// <returns></returns>
        public RTUCommBus DeepCopy() => JsonUtility.DeepCopy(this);

        /// <summary>
        /// オブジェクトから派生した、このインスタンスの現在値が、指定されたオブジェクトと等しいかどうかを判断します。
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equality considers only ComPort, so two buses on one port with different node
            // addresses are equal. GetHashCode also uses only ComPort, which keeps the two
            // consistent.
            return ((obj is RTUCommBus other) &&
                    (ComPort == other.ComPort));
        }

        /// <summary>
        /// このインスタンスのハッシュ コードを返します。
        /// </summary>
        public override int GetHashCode()
            => 2133653761 + this.ComPort.GetHashCode();

        /// <summary>
        /// この <see cref="T:System.Object"></see> を表す <see cref="T:System.String"></see> を返します。
        /// </summary>
        /// <returns>このインスタンスを表す文字列。</returns>
        public override string ToString() =>
            $"{this.Description}. [{this.SerialSetting}]";
        #endregion

    }
}
