/*
 * Holds one header/value pair for a combo box choice; the only constructor always overwrites both
 * field defaults, and both are exposed read-only.
 */
namespace BelriZa.Core.Model {
    /// <summary>
    /// Структура значения для комбобокса в пакетном регистре
    /// </summary>
    public class ComboBoxValue {
        public string Header {
            get {
                return header;
            }
        }
        public object Value {
            get {
                return value;
            }
        }

        private string header = "combobox";
        private object value = (short)0;


        public ComboBoxValue(string _header, object _value) {
            header = _header;
            value = _value;
        }
        public override string ToString() {
            // A null value gives "{} header".
            return "{" + value?.ToString() + "} header";
        }
    }
}
