namespace BelriZa.Core.Model.Devices.S100
{
    /// <summary>
    /// Класс для устройства S100-UI (UI-4): карта регистров модуля UAI-4, код модуля 0x6C
    /// </summary>
    public class S100UI : S100UAI, IDevice
    {
        public S100UI(byte _addres)
            : base(_addres, 0x6C, "UI-4")
        {
        }
        /// <summary>
        /// The new keyword hides the base Name, so a reference typed as S100UAI still returns the
        /// base value.
        /// </summary>
        public new string Name
        {
            get
            {
                return "S100-UI";
            }
        }
    }
}
