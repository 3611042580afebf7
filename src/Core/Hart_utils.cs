namespace BelriZa.Core
{
    /// <summary>
    /// Lookup helpers for HART device data. The class holds no state.
    /// </summary>
    static public class HART
    {
        /// <summary>
        /// Maps a one-byte HART engineering unit code to the short symbol shown beside a value.
        /// Each case comment lists the symbol, the base unit, whether the unit is standard or user,
        /// and the full name. Codes not listed fall through to "N/A": 0, 39, 56, 57, 66 to 68, 142
        /// to 144, 152, 157 to 159, 161, 170 to 234 and 240 to 255. Callers can therefore show the
        /// result directly.
        /// </summary>
        static public string GetUnits(byte code)
        {
            // The leading zeros in the case labels are plain decimal literals, because C# has no
            // octal prefix. So 010 is ten, not eight.
            switch (code)
            {
                // Only the symbol is returned. The base unit in the case comments is
                // informational, and nothing here converts values.
                case 001: // 1, inH₂O, kPa, user, "Inches of water @ 68 °F"
                    return "inH₂O";
                case 002: //, inHg, kPa, user, "Inches of mercury"
                    return "inHg";
                case 003: //, ftH₂O, kPa, user, "Feet of water @ 68 °F"
                    return "ftH₂O";
                case 004: //, mmH₂O, kPa, user, "Millimetres of water @ 68 °F"
                    return "mmH₂O";
                case 005: //, mmHg, kPa, user, "Millimetres of Mercury"
                    return "mmHg";
                case 006: //, psi, kPa, user, "Pounds per square inch"
                    return "psi";
                case 007: //, bar, kPa, user, "Bar"
                    return "bar";
                case 008: //, mbar, kPa, user, "Millibar"
                    return "mbar";
                case 009: //, g/cm², kPa, user, "Grams per square centimetre"
                    return "g/cm²";
                case 010: //, kg/cm², kPa, user, "Kilograms per square centimetre"
                    return "kg/cm²";
                case 011: //, Pa, kPa, user, "Pascal"
                    return "Pa";
                // The symbol is spelled "KPa" with a capital K. Anything that compares symbols as
                // strings must use that spelling.
                case 012: //, KPa, KPa, user, "Kilopascal"
                    return "KPa";
                case 013: //, Torr, kPa, user, "Torr"
                    return "Torr";
                case 014: //, atm, kPa, user, "Atmosphere"
                    return "atm";
                // This returns the same "rps" as code 58, so the symbol alone does not identify
                // the code. Likewise 60 and 125 both give "kg", 154 and 160 "°Brix", 151 and 168
                // "ft-16", 106 and 169 "proof/mass", and 167 and 236 "hl". Keep the numeric code
                // wherever the exact unit matters.
                case 015: //, ft³/min, m³/h, user, "Cubic feet per minute"
                    return "ft³/min";
                // This is the only listed code without a table annotation, so the returned symbol
                // is all that defines it here.
                case 016: //, gal/min, m³/h, user, "Gallons per minute"
                    return "gal/min";
                case 017: //, l/min, m³/h, user, "Litres per minute"
                    return "l/min";
                case 018: //, gal(UK)/min, m³/h, user, "Imperial gallons per minute"
                    return "gal(UK)/min";
                case 019: //, m³/h, m³/h, user, "Cubic metres per hour"
                    return "m³/h";
                case 020: //, ft/s, m/s, user, "Feet per second"
                    return "ft/s";
                case 021: //, m/s, m/s, user, "Metres per second"
                    return "m/s";
                case 022: //, gal/s, m³/h, user, "Gallons per second"
                    return "gal/s";
                case 023: //, Mgal/d, m³/h, user, "Million gallons per day"
                    return "Mgal/d";
                case 024: //, l/s, m³/h, user, "Litres per second"
                    return "l/s";
                case 025: //, Ml/d, m³/h, user, "Mega litres per day"
                    return "Ml/d";
                case 026: //, ft³/s, m³/h, user, "Cubic feet per second"
                    return "ft³/s";
                case 027: //, ft³/d, m³/h, user, "Cubic feet per day"
                    return "ft³/d";
                case 028: //, m³/s, m³/h, user, "Cubic metres per second"
                    // Codes 145, 238 and 239 carry the reference temperature in the symbol. That
                    // keeps them apart from codes 1 and 4, which return the bare inH₂O and mmH₂O.
                    return "m³/s";
                case 029: //, m³/d, m³/h, user, "Cubic metres per day"
                    return "m³/d";
                case 030: //, gal(UK)/h, m³/h, user, "Imperial gallons per hour"
                    return "gal(UK)/h";
                case 031: //, gal(UK)/d, m³/h, user, "Imperial gallons per day"
                    return "gal(UK)/d";
                case 032: //, °C, °C, user, "Degrees Celcius †"
                    return "°C";
                case 033: //, °F, °C, user, "Degrees Fahrenheit"
                    return "°F";
                case 034: //, °R, °C, user, "Degrees Rankine"
                    return "°R";
                case 035: //, K, K, user, "Kelvin †"
                    return "K";
                // Same symbol as 154, but the annotation marks it standard rather than user.
                case 036: //, mV, mV, standard, "Millivolts"
                    return "mV";
                case 037: //, Ω, ohm, standard, "Ohms"
                    return "Ω";
                case 038: //, Hz, Hz, standard, "Hertz"
                    return "Hz";
                case 040: //, gal, m³, user, "US gallons"
                    return "gal";
                // Same "ft-16" symbol as 151, although the annotations describe sixteenths versus
                // decimal increments. A display using only the symbol cannot tell them apart.
                case 041: //, L, m³, user, "Litres"
                    return "L";
                case 042: //, gal(UK), m³, user, "Imperial gallons"
                    return "gal(UK)";
                case 043: //, m³, m³, user, "Cubic metres"
                    return "m³";
                case 044: //, ft, m, user, "Feet"
                    return "ft";
                case 045: //, m, m, user, "Metres"
                    return "m";
                case 046: //, bu, m³, user, "Imperial bushels"
                    return "bu";
                case 047: //, in, m, user, "Inches"
                    return "in";
                case 048: //, cm, m, user, "Centimetres"
                    return "cm";
                case 049: //, mm, m, user, "Millimetres"
                    return "mm";
                case 050: //, min, s, user, "Minutes"
                    return "min";
                case 051: //, s, s, user, "Seconds"
                    return "s";
                case 052: //, h, s, user, "Hours"
                    return "h";
                case 053: //, d, s, user, "Days"
                    return "d";
                case 054: //, cSt, m²/s, user, "Centistokes"
                    return "cSt";
                case 055: //, cP, Pa , user, "Centipoise"
                    return "cP";
                case 058: //, rps, Hz, user, "Revolutions per second"
                    return "rps";
                case 059: //, %, %, standard, "Percent"
                    return "%";
                case 060: //, kg, kg, user, "Kilograms"
                    return "kg";
                case 061: //, t, kg, user, "Metric tons"
                    return "t";
                case 062: //, lb, kg, user, "Pounds"
                    return "lb";
                case 063: //, ton, kg, user, "Short tons (2000 lb)"
                    return "ton";
                case 064: //, ton(UK), kg, user, "Long tons (2240 lb)"
                    return "ton(UK)";
                case 065: //, oz, kg, user, "Ounces"
                    return "oz";
                case 069: //, J, J, standard, "Joule"
                    return "J";
                case 070: //, g/s, kg/s, user, "Grams per second"
                    return "g/s";
                case 071: //, g/min, kg/s, user, "Grams per minute"
                    return "g/min";
                case 072: //, g/h, kg/s, user, "Grams per hour"
                    return "g/h";
                case 073: //, kg/s, kg/s, user, "Kilograms per second"
                    return "kg/s";
                case 074: //, kg/min, kg/s, user, "Kilograms per minute"
                    return "kg/min";
                case 075: //, kg/h, kg/s, user, "Kilograms per hour"
                    return "kg/h";
                case 076: //, kg/d, kg/s, user, "Kilograms per day"
                    return "kg/d";
                case 077: //, t/min, kg/s, user, "Metric tons per minute"
                    return "t/min";
                case 078: //, t/h, kg/s, user, "Metric tons per hour"
                    return "t/h";
                case 079: //, t/d, kg/s, user, "Metric tons per day"
                    return "t/d";
                case 080: //, lb/s, kg/s, user, "Pounds per second"
                    return "lb/s";
                case 081: //, lb/min, kg/s, user, "Pounds per minute"
                    return "lb/min";
                case 082: //, lb/h, kg/s, user, "Pounds per hour"
                    return "lb/h";
                case 083: //, lb/d, kg/s, user, "Pounds per day"
                    return "lb/d";
                case 084: //, ton/min, kg/s, user, "Short tons (2000 lb) per minute"
                    return "ton/min";
                case 085: //, ton/h, kg/s, user, "Short tons (2000 lb) per hour"
                    return "ton/h";
                case 086: //, ton/d, kg/s, user, "Short tons (2000 lb) per day"
                    return "ton/d";
                case 087: //, ton(UK)/h, kg/s, user, "Long tons (2240 lb) per hour"
                    return "ton(UK)/h";
                case 088: //, ton(UK)/d, kg/s, user, "Long tons (2240 lb) per day"
                    return "ton(UK)/d";
                case 089: //, DTH, %, user, "Decatherm per hour"„
                    return "DTH";
                case 090: //, g/cm³, kg/m³ , user, "Grams per cubic centimetre"
                    return "g/cm³";
                case 091: //, kg/m³, kg/m³, user, "Kilograms per square metre"
                    return "kg/m³";
                case 092: //, lb/gal, kg/m³, user, "Pounds per gallon"
                    return "lb/gal";
                case 093: //, lb/ft³, kg/m³, user, "Pounds per cubic foot"
                    return "lb/ft³";
                case 094: //, g/mL, kg/m³, user, "Grams per millilitre"
                    return "g/mL";
                case 095: //, kg/L, kg/m³, user, "Kilograms per litre"
                    return "kg/L";
                case 096: //, g/L, kg/m³, user, "Grams per litre"
                    return "g/L";
                case 097: //, lbf/in³, kg/m³, user, "Pounds force per cubic inch"
                    return "lbf/in³";
                case 098: //, ton/yd³, kg/m³, user, "Short tons per cubic yard"
                    return "ton/yd³";
                case 099: //, °Twaddell, °Twaddell, user, "Degrees Twaddell ‡"
                    return "°Twaddell";
                case 100: //, °Baume(H), °Baume(H), user, "Degrees Baumé Heavy ‡"
                    return "°Baume(H)";
                case 101: //, pH, pH, standard, "pH ‡"
                    return "pH";
                case 102: //, °Baume(L), °Baume(L), user, "Degrees Baumé Light ‡"
                    return "°Baume(L)";
                case 103: //, °API, °API, user, "Degrees API ‡"
                    return "°API";
                case 104: //, µg/L, mg/m³, user, "Micro grams per litre"
                    return "µg/L";
                case 105: //, proof/vol, proof/vol, user, "Proof Per Volume ‡"
                    return "proof/vol";
                case 106: //, proof/mass, proof/mass, user, "Proof Per Mass ‡"
                    return "proof/mass";
                case 107: //, ppm, ppm, user, "Parts per million"
                    return "ppm";
                case 108: //, vol%, vol%, user, "Volume Percent"
                    return "vol%";
                case 109: //, % solids/wt, % solids/wt, user, "Percent solids per weight"
                    return "% solids/wt";
                case 110: //, yd³, m³, user, "Cubic yard"
                    return "yd³";
                case 111: //, ft³, m³, user, "Cubic foot"
                    return "ft³";
                case 112: //, in³, m³, user, "Cubic inches"
                    return "in³";
                case 113: //, bbl(US), m³, user, "Barrels (oil)"
                    return "bbl(US)";
                case 114: //, in/s, m/s, user, "Inches per second"
                    return "in/s";
                case 115: //, in/min, m/s, user, "Inches per minute"
                    return "in/min";
                case 116: //, ft/min, m/s, user, "Feet per minute"
                    return "ft/min";
                case 117: //, °/s, °/s, user, "Degrees/second"
                    return "°/s";
                case 118: //, rps, Hz, user, "Revolutions per second"
                    return "rps";
                case 119: //, rpm, Hz, user, "Revolutions per minute"
                    return "rpm";
                case 120:
                    return "m/h";
                case 121: //, Nm³/h, Nm³/s, user, "Normal cubic metres per hour"
                    return "Nm³/h";
                case 122: //, Ni/h, m³/s, user, "Normal liters per hour"
                    return "Ni/h";
                case 123: //, SCF/min, m³/s, user, "Standard cubic feet per minute"
                    return "SCF/min";
                case 124: //, Nm³, m³, user, "Normal cubic metres"
                    return "Nm³";
                case 125: //, kg, kg, user, "Kilogram"
                    return "kg";
                case 126: //, kWh, J, user, "Kilowatt-hour"
                    return "kWh";
                case 127: //, kW, W, user, "Kilowatt"
                    return "kW";
                case 128: //, ft•lbf, J, user, "Foot-pound force"
                    return "ft•lbf";
                case 129: //, hp, W, user, "Mechanical horsepower"
                    return "hp";
                case 130: //, ft³/h, m³/s, user, "Cubic feet per hour"
                    return "ft³/h";
                case 131: //, m³/min, m³/s, user, "Cubic meter per minute"
                    return "m³/min";
                case 132: //, bbl/s, m³/s, user, "Barrels (oil) per second"
                    return "bbl/s";
                case 133: //, bbl/min, m³/s, user, "Barrels (oil) per minute"
                    return "bbl/min";
                case 134: //, bbl/h, m³/s, user, "Barrels (oil) per hour"
                    return "bbl/h";
                case 135: //, bbl/d, m³/s, user, "Barrels (oil) per day"
                    return "bbl/d";
                case 136: //, gal/h, m³/s, user, "US gallons per hour"
                    return "gal/h";
                case 137: //, gal(UK)/s, m³/s, user, "Imperial gallons per second"
                    return "gal(UK)/s";
                case 138: //, l/h, m³/s, user, "Litres per hour"
                    return "l/h";
                case 139: //, ft³/lb, m³/kg, user , "Cubic feet per pound mass"
                    return "ft³/lb";
                case 140: //, MJ/h, W, user, "Megajoule per hour"
                    return "MJ/h";
                case 141: //, Btu/h, W, user, "British thermal unit per hour"
                    return "Btu/h";
                case 145: //, inH₂O, kPa, user, "Inches of water @ 60 °F"
                    return "inH₂O (60 °F)";
                case 146: //, µg/m³, mg/m³, user, "Microgram per cubic meter"
                    return "µg/m³";
                case 147: //, SG, SG, user, "Specific gravity"
                    return "SG";
                case 148: //, dB, dB, user, "Decibel"
                    return "dB";
                case 149: //, % Plato, %, user, "Percent Plato ‡"
                    return "% Plato";
                case 150: //, % LEL, % LEL, user, "Percent Lower Explosive Level"
                    return "% LEL";
                case 151: //, ft-16, m, user, "Feet increments of 16ths"
                    return "ft-16";
                case 153: //, ppb, ppb, user, "Parts per billion"
                    return "ppb";
                case 154: //, °Brix, °Brix, user, "Degrees Brix ‡"
                    return "°Brix";
                case 155: //, % solids/vol, % solids/vol, user, "Percent solids per volume"
                    return "% solids/vol";
                case 156: //, °Balling, °Balling, user, "Degrees Balling ‡"
                    return "°Balling";
                case 160: //, °Brix, °Brix, standard , "Degrees Brix ‡"
                    return "°Brix";
                case 162: //, Mcal(th), J, user, "Mega calories (thermochemical)"
                    return "Mcal(th)";
                case 163: //, kΩ, ohm, user, "Kiloohm"
                    return "kΩ";
                case 164: //, MJ, J, user, "Megajoule"
                    return "MJ";
                case 165: //, Btu, J, user, "British thermal unit"
                    return "Btu";
                case 166: //, SCF, m³, user, "Standard cubic feet"
                    return "SCF";
                case 167: //, hl, m³, user, "Hectoliters"
                    return "hl";
                case 168: //, ft-16, m, user, "Feet increments of 16 decimals"
                    return "ft-16";
                case 169: //, proof/mass, proof/mass, user, "Proof Per Mass ‡"
                    return "proof/mass";
                case 235: //, gal/d, m³/s, user, "US gallons per day"
                    return "gal/d";
                case 236: //, hl, m³, user, "Hectoliters"
                    return "hl";
                case 237: //, MPa, kPa, user, "Megapascal"
                    return "MPa";
                case 238: //, inH₂O, kPa, user, "Inches of water @ 4 °C" 
                    return "inH₂O (4 °C)";
                case 239: //, mmH₂O, kPa, user, "Millimetres of water @ 4 °C"
                    return "mmH₂O (4 °C)";
                // Unknown and reserved codes end here, including 0 and 240 to 255. A placeholder
                // string is returned instead of an exception, so any byte value can be passed in.
                default:
                    return "N/A";
            }
        }

    }
}
