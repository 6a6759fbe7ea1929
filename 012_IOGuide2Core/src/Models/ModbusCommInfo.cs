/*
 * Modbus communication info that always reads with Read Holding Registers and writes with Write
 * Multiple Registers, passing the address and word length to the base class. Clone produces the
 * same kind of object at a new address and length, so the function codes carry over.
 */
using Common.SolmetorParam.CommInfos;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Models
{
    public class ModbusCommInfo : ModbusCommInfoBase
    {
        /// <summary>
        /// 読み込みに使用するファンクションコードを取得します。
        /// </summary>
        public override ModbusFunctionCode ReadFunctionCode => ModbusFunctionCode.ReadHoldingRegisters;

        /// <summary>
        /// 書き込みに使用するファンクションコードを取得します。
        /// </summary>
        public override ModbusFunctionCode WriteFunctionCode => ModbusFunctionCode.WriteMultipleRegisters;

        /// <summary>
        /// MODBUS通信パラメーターのインスタンスを初期化します。
        /// </summary>
        /// <param name="address">MODBUSアドレス(0-65535)</param>
        /// <param name="length">MODBUSワードサイズ(1-125)</param>
        public ModbusCommInfo(ushort address, ushort length)
            : base(address, length)
        {
        }

        /// <summary>
        /// 現在の設定と同じ設定を持つモッドバス通信パラメータのコピーを作成します。        
        /// </summary>
        /// <param name="address">MODBUSアドレス(0-65535)</param>
        /// <param name="length">MODBUSワードサイズ(1-125)</param>
        /// <returns></returns>
        public override IModbusCommInfo Clone(ushort address, ushort length)
        {
            // The new instance takes only the given address and length; its function codes come
            // from the type itself.
            return new ModbusCommInfo(address, length);
        }
    }
}
