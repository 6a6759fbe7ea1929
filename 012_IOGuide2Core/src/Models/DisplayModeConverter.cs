/*
 * Routes a parameter's value-to-text and text-to-value conversion to one of three abstract pairs:
 * converted, decimal or hexadecimal. The pair is picked by the shared display mode, which is read
 * from DisplayModeManager.This on every call. Subclasses supply each pair and its description.
 * Description, Convert and ConvertBack all switch on that same mode, so changing the mode changes
 * all three at once. A mode outside the three cases throws NotImplementedException.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace IOGuide2.Core.Models {
	/// <summary>
	/// Экземпляр этого класса отвественнен за конвертацию читаемого значения в представление согласно DisplayMode
	/// そのクラスのインスタンスは、読み取り値がDisplayModeに応じて表現されることを許容します
	/// </summary>
	public abstract class DisplayModeConverter<TSource> : Converter<TSource, string>, INotifyPropertyChanged {

		#region Converted

		/// <summary>
		/// JsonIgnore keeps the three descriptions, and Description below, out of the converter's
		/// JSON form.
		/// </summary>
		[JsonIgnore]
		public abstract string ConvertedDescription { get; }
		public abstract string ConvertedConvert(IParam param, TSource value);
		public abstract TSource ConvertedConvertBack(IParam param, string value);

		#endregion

		#region Decimal

		[JsonIgnore]
		public abstract string DecimalDescription { get; }
		public abstract string DecConvert(IParam param, TSource value);
		public abstract TSource DecConvertBack(IParam param, string value);

		#endregion

		#region HexaDecimal

		[JsonIgnore]
		public abstract string HexaDescription { get; }
		/// <summary>
		/// size is the byte count of the raw value's type as computed in Convert, for example 4 for
		/// an Int32.
		/// </summary>
		public abstract string HexConvert(IParam param, TSource value, int size);
		public abstract TSource HexConvertBack(IParam param, string value);

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Nothing here raises it when the mode changes, so a view bound to Description refreshes
		/// only when a caller passes that name.
		/// </summary>
		public void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		#endregion

		/// <summary>
		/// текущее описание конвертера
		/// コンバーターの現在の説明
		/// </summary>
		[JsonIgnore]
		public string Description {
			get {
				switch (DisplayModeManager.This.DisplayMode) {
					case DisplayMode.Converted:
						return ConvertedDescription;
					case DisplayMode.Decimal:
						return DecimalDescription;
					case DisplayMode.HexaDecimal:
						return HexaDescription;
					default:
						throw new System.NotImplementedException();
				}
			}
		}

		public override string Convert(IParam param, TSource value, object rawValue) {
			switch (DisplayModeManager.This.DisplayMode) {
				case DisplayMode.Converted:
					return ConvertedConvert(param, value);
				case DisplayMode.HexaDecimal:
					// Marshal.SizeOf needs a non-null rawValue whose type it can size: an Int32
					// gives 4, while a type it cannot size throws ArgumentException.
					int size = Marshal.SizeOf(rawValue.GetType());
					return HexConvert(param, value, size);
				case DisplayMode.Decimal:
					return DecConvert(param, value);
				default:
					throw new System.NotImplementedException();
			}
		}
		/// <summary>
		/// rawValue is not used, so the hex parse gets no size.
		/// </summary>
		public override TSource ConvertBack(IParam param, string value, object rawValue) {
			switch (DisplayModeManager.This.DisplayMode) {
				case DisplayMode.Converted:
					return ConvertedConvertBack(param, value);
				case DisplayMode.HexaDecimal:
					return HexConvertBack(param, value);
				case DisplayMode.Decimal:
					return DecConvertBack(param, value);
				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
