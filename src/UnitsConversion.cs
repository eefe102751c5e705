/*
 * Converts float readings between units of one physical quantity. Units are grouped by their
 * integer enum value divided by ten, so members that share a tens value form a family and convert
 * only among themselves. ConvertValue passes a value through the family's base unit:
 * ConvertValueToBaseUnitBase maps the source unit onto the base, and ConvertValueFromBaseUnitBase
 * maps the base onto the target, the formulas in the two switches mirroring each other case by
 * case. GetAllUnits uses the same grouping to list the units a value can be shown in.
 */
using System;
using System.Collections.Generic;

namespace CanSnifferWPF {
	public static class UnitsConversion {

		/// <summary>
		/// Returns every enum member whose value, after integer division by ten, equals that of
		/// unit, including unit itself. For example, with unit at 23 the members valued 20 through
		/// 29 are returned.
		/// </summary>
		public static List<UnitsEnumerator> GetAllUnits( UnitsEnumerator unit ) {
			var list = new List<UnitsEnumerator>();

			var iUnit = (int)unit;

			foreach( UnitsEnumerator enumerate in Enum.GetValues( typeof( UnitsEnumerator ) ) ) {
				if( ( (int)enumerate / ( 10 ) ) == ( iUnit / 10 ) ) {
					list.Add( enumerate );
				}
			}

			return list;
		}

		public static float ConvertValue( float val, UnitsEnumerator baseUnit, UnitsEnumerator targetUnit ) {
			// NaN and infinities are returned as they are instead of going through the formulas.
			if( float.IsNaN( val ) || float.IsInfinity( val ) ) {
				return val;
			}

			if( baseUnit == targetUnit ) {
				return val;
			}

			// These hold the family key (value divided by ten) cast to the enum type; they are
			// only compared, never used as real units.
			var tenUnit1 = (UnitsEnumerator)( (int)baseUnit / 10 );
			var tenUnit2 = (UnitsEnumerator)( (int)targetUnit / 10 );
			if( tenUnit1 != tenUnit2 ) {
				// Units from different families give back the input unchanged, and nothing signals
				// that no conversion took place.
				return val;
			}

			//bo jeśli baseUnit jest bazowa, to przeliczenie baseUnit = 10 * i, nie generuje błędu, a tenUnit = i
			if( tenUnit1 != baseUnit ) {
				val = ConvertValueToBaseUnitBase( val, baseUnit );
			}

			// For 1 bar to kPa, the first step gives 1 * 100000 = 100000 Pa and this step gives
			// 100000 / 1000 = 100 kPa. For 212 Fahrenheit to Kelvin, 5 * (212 - 32) / 9 = 100
			// Celsius, then 100 + 273.15 = 373.15, with float rounding.
			return ConvertValueFromBaseUnitBase( val, targetUnit );
		}

		/// <summary>
		/// Expresses val, given in unit, in the base unit of its family. The case that returns val
		/// unchanged is the base, and units not listed fall to default and also pass through
		/// unchanged. Multipliers give how many base units one of unit holds.
		/// </summary>
		private static float ConvertValueToBaseUnitBase( float val, UnitsEnumerator unit ) {
			//to muszę rozpisać, bo jak się te dwa switch-e połączy w jeden, to postpiel żąda jakiegoś return'a z końca switch'a
			//i za nic nie pozwala mi jednej wartości zwrócić.
			switch( unit ) {
				case UnitsEnumerator.Celsius:
					return val;
				case UnitsEnumerator.Kelvin:
					return val - 273.15f;
				case UnitsEnumerator.Fahrenheit:
					return 5f * ( val - 32f ) / 9f;
				case UnitsEnumerator.Pa:
					return val;
				case UnitsEnumerator.kPa:
					return val * 1000f;
				case UnitsEnumerator.hPa:
					return val * 100f;
				case UnitsEnumerator.bar:
					return val * 100000f;
				case UnitsEnumerator.mmHg:
					return val * 133.3224f;
				case UnitsEnumerator.psi:
					return val * 6894.7573f;
				case UnitsEnumerator.mbar:
					return val * 100f;
				case UnitsEnumerator.MPa:
					return val * 1000000f;
				case UnitsEnumerator.RPM:
					return val;
				case UnitsEnumerator.r_s:
					return val * 60f;
				case UnitsEnumerator.V:
					return val;
				case UnitsEnumerator.mV:
					return val / 1000f;
				case UnitsEnumerator.kV:
					return val * 1000f;
				case UnitsEnumerator.A:
					return val;
				case UnitsEnumerator.mA:
					return val / 1000f;
				case UnitsEnumerator.kA:
					return val * 1000f;
				case UnitsEnumerator.g:
					return val;
				case UnitsEnumerator.mg:
					return val / 1000f;
				case UnitsEnumerator.kg:
					return val * 1000f;
				case UnitsEnumerator.dag:
					return val * 10f;
				case UnitsEnumerator.W:
					return val;
				case UnitsEnumerator.kW:
					return val * 1000f;
				case UnitsEnumerator.KM:
					return val * 735.4988f;
				case UnitsEnumerator.Percent:
					return val;
				case UnitsEnumerator.Promil:
					return val / 10f;
				case UnitsEnumerator.ppm:
					return val / 10000f;
				case UnitsEnumerator.Nm:
					return val;
				case UnitsEnumerator.lbft:
					return val * 1.3558179f;
				case UnitsEnumerator.kgfm:
					return val * 9.80665f;
				case UnitsEnumerator.sec:
					return val;
				case UnitsEnumerator.msec:
					return val / 1000f;
				case UnitsEnumerator.hour:
					return val * 3600;
				case UnitsEnumerator.min:
					return val * 60f;
				case UnitsEnumerator.m3_h:
					return val;
				case UnitsEnumerator.l_min:
					// One litre per minute is 0.06 cubic metres per hour, so 10 l/min becomes 0.6.
					return val * 0.06f;
				case UnitsEnumerator.m3_s:
					return val * 3600f;
				case UnitsEnumerator.l_h:
					return val / 1000f;
				case UnitsEnumerator.g_dm3:
					return val;
				case UnitsEnumerator.kg_m3:
					return val;
				case UnitsEnumerator.g_s:
					return val;
				case UnitsEnumerator.kg_h:
					// 1 kg/h is 1000 g over 3600 s, which is why it is divided by 3.6: 36 kg/h
					// becomes 10 g/s.
					return val / 3.6f;
				case UnitsEnumerator.g_min:
					return val / 60f;
				case UnitsEnumerator.g_h:
					return val / 3600f;
				case UnitsEnumerator.kg_s:
					return val * 1000f;
				case UnitsEnumerator.m3:
					return val;
				case UnitsEnumerator.dm3:
					return val / 1000f;
				case UnitsEnumerator.mm3:
					return val / 1000000000f;
				case UnitsEnumerator.cm3:
					return val / 1000000f;
				case UnitsEnumerator.m:
					return val;
				case UnitsEnumerator.mm:
					return val / 1000f;
				case UnitsEnumerator.cm:
					return val / 100f;
				case UnitsEnumerator.km:
					return val * 1000f;
				case UnitsEnumerator.Degree:
					return val;
				case UnitsEnumerator.Radian:
					// Radians to degrees: π rad gives 180, using Math.PI narrowed to float.
					return val * 180f / (float)Math.PI;
				case UnitsEnumerator.Hz:
					return val;
				case UnitsEnumerator.kHz:
					return val * 1000;
				case UnitsEnumerator.MHz:
					return val * 1000000;
				case UnitsEnumerator.Ohm:
					return val;
				case UnitsEnumerator.kOhm:
					return val * 1000;
				case UnitsEnumerator.MOhm:
					return val * 1000000;
				case UnitsEnumerator.m_s:
					return val;
				case UnitsEnumerator.km_h:
					return val / 3.6f;
				case UnitsEnumerator.mph:
					return val * 0.44704f;
				case UnitsEnumerator.kg_kWs:
					return val;
				case UnitsEnumerator.kg_kWh:
					// One kWh is 3600 kWs, so 7200 kg/kWh becomes 2 kg/kWs; g_kWh also divides by
					// the 1000 grams in a kilogram.
					return val / 3600f;
				case UnitsEnumerator.g_kWh:
					return val / 3600000f;
				case UnitsEnumerator.kJ_kg:
					return val;
				case UnitsEnumerator.MJ_kg:
					return val * 1000f;
				case UnitsEnumerator.km_l:
					return val;
				case UnitsEnumerator.J:
					return val;
				case UnitsEnumerator.kJ:
					return val * 1000f;
				case UnitsEnumerator.MJ:
					return val * 1000000f;
				case UnitsEnumerator.cal:
					// Dividing calories by 0.238846 gives joules; kcal does the same and then
					// multiplies by 1000.
					return val / 0.238846f;
				case UnitsEnumerator.kcal:
					return val / 0.238846f * 1000f;
				case UnitsEnumerator.kWh:
					return val * 3600000f;
				case UnitsEnumerator.kWs:
					return val * 1000f;
				default:
					return val;
			}
		}

		/// <summary>
		/// Expresses a base-unit value in unit by undoing the matching case of
		/// ConvertValueToBaseUnitBase, so going to the base and back gives the input again apart
		/// from float rounding. Unlisted units fall to default and pass through unchanged.
		/// </summary>
		private static float ConvertValueFromBaseUnitBase( float val, UnitsEnumerator unit ) {
			switch( unit ) {
				case UnitsEnumerator.Celsius:
					return val;
				case UnitsEnumerator.Kelvin:
					return val + 273.15f;
				case UnitsEnumerator.Fahrenheit:
					// 100 Celsius gives 32 + 9 * 100 / 5 = 212.
					return 32f + ( 9f * val / 5f );
				case UnitsEnumerator.Pa:
					return val;
				case UnitsEnumerator.kPa:
					return val / 1000f;
				case UnitsEnumerator.hPa:
					return val / 100f;
				case UnitsEnumerator.bar:
					return val / 100000f;
				case UnitsEnumerator.mmHg:
					return val / 133.3224f;
				case UnitsEnumerator.psi:
					return val / 6894.7573f;
				case UnitsEnumerator.mbar:
					return val / 100f;
				case UnitsEnumerator.MPa:
					return val / 1000000f;
				case UnitsEnumerator.RPM:
					return val;
				case UnitsEnumerator.r_s:
					return val / 60f;
				case UnitsEnumerator.V:
					return val;
				case UnitsEnumerator.mV:
					return val * 1000f;
				case UnitsEnumerator.kV:
					return val / 1000f;
				case UnitsEnumerator.A:
					return val;
				case UnitsEnumerator.mA:
					return val * 1000f;
				case UnitsEnumerator.kA:
					return val / 1000f;
				case UnitsEnumerator.g:
					return val;
				case UnitsEnumerator.mg:
					return val * 1000f;
				case UnitsEnumerator.kg:
					return val / 1000f;
				case UnitsEnumerator.dag:
					return val / 10f;
				case UnitsEnumerator.W:
					return val;
				case UnitsEnumerator.kW:
					return val / 1000f;
				case UnitsEnumerator.KM:
					return val / 735.4988f;
				case UnitsEnumerator.Percent:
					return val;
				case UnitsEnumerator.Promil:
					return val * 10f;
				case UnitsEnumerator.ppm:
					return val * 10000f;
				case UnitsEnumerator.Nm:
					return val;
				case UnitsEnumerator.lbft:
					return val / 1.3558179f;
				case UnitsEnumerator.kgfm:
					return val / 9.80665f;
				case UnitsEnumerator.sec:
					return val;
				case UnitsEnumerator.msec:
					return val * 1000f;
				case UnitsEnumerator.hour:
					return val / 3600f;
				case UnitsEnumerator.min:
					return val / 60f;
				case UnitsEnumerator.m3_h:
					return val;
				case UnitsEnumerator.l_min:
					return val / 0.06f;
				case UnitsEnumerator.m3_s:
					return val / 3600f;
				case UnitsEnumerator.l_h:
					return val * 1000f;
				case UnitsEnumerator.g_dm3:
					return val;
				case UnitsEnumerator.kg_m3:
					return val;
				case UnitsEnumerator.g_s:
					return val;
				case UnitsEnumerator.kg_h:
					return val * 3.6f;
				case UnitsEnumerator.g_min:
					return val * 60f;
				case UnitsEnumerator.g_h:
					return val * 3600f;
				case UnitsEnumerator.kg_s:
					return val / 1000f;
				case UnitsEnumerator.m3:
					return val;
				case UnitsEnumerator.dm3:
					return val * 1000f;
				case UnitsEnumerator.mm3:
					return val * 1000000000f;
				case UnitsEnumerator.cm3:
					return val * 1000000f;
				case UnitsEnumerator.m:
					return val;
				case UnitsEnumerator.mm:
					return val * 1000f;
				case UnitsEnumerator.cm:
					return val * 100f;
				case UnitsEnumerator.km:
					return val / 1000f;
				case UnitsEnumerator.Degree:
					return val;
				case UnitsEnumerator.Radian:
					// 180 degrees gives π as a float.
					return val / 180f * (float)Math.PI;
				case UnitsEnumerator.Hz:
					return val;
				case UnitsEnumerator.kHz:
					return val / 1000;
				case UnitsEnumerator.MHz:
					return val / 1000000;
				case UnitsEnumerator.Ohm:
					return val;
				case UnitsEnumerator.kOhm:
					return val / 1000;
				case UnitsEnumerator.MOhm:
					return val / 1000000;
				case UnitsEnumerator.m_s:
					return val;
				case UnitsEnumerator.km_h:
					return val * 3.6f;
				case UnitsEnumerator.mph:
					return val / 0.44704f;
				case UnitsEnumerator.kg_kWs:
					return val;
				case UnitsEnumerator.kg_kWh:
					return val * 3600f;
				case UnitsEnumerator.g_kWh:
					return val * 3600000f;
				case UnitsEnumerator.kJ_kg:
					return val;
				case UnitsEnumerator.MJ_kg:
					return val / 1000f;
				case UnitsEnumerator.km_l:
					return val;
				case UnitsEnumerator.J:
					return val;
				case UnitsEnumerator.kJ:
					return val / 1000f;
				case UnitsEnumerator.MJ:
					return val / 1000000f;
				case UnitsEnumerator.cal:
					return val * 0.238846f;
				case UnitsEnumerator.kcal:
					// 4186.8 J gives about 1 kcal, since 4186.8 * 0.238846 / 1000 is close to 1.
					return val * 0.238846f / 1000f;
				case UnitsEnumerator.kWh:
					return val / 3600000f;
				case UnitsEnumerator.kWs:
					return val / 1000f;
				default:
					return val;
			}
		}

	}

}
