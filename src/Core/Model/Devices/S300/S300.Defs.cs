
namespace BelriZa.Core.Model.Devices.S300 {
	/// <summary>
	/// Драйвер S-300
	/// </summary>
	public partial class S300 : Base.Driver, IDevice {
		#region Defs структуры данных

		/// <summary>
		/// Наименование файла описания геометрии каналов
		/// </summary>
		public const string DEFS_SL_CHANNELS = "SL - каналы";

		/// <summary>
		/// Наименование файла описания геометрии каналов
		/// </summary>
		public const string DEFS_SR_CHANNELS = "SR - каналы";

		/// <summary>
		/// Код модели изделия S-300
		/// </summary>
		public const int DEF_TYPE = 30000;

		/// <summary>
		/// Количество параметров процессора
		/// </summary>
		public const int DEF_CPU_T = 157;

		/// <summary>
		/// Количество дискретных каналов (банк 1)
		/// </summary>
		public const int DEF1_DISCRETE_CHANNELS = 0;

		/// <summary>
		/// Количество дискретных каналов (банк 2)
		/// </summary>
		public const int DEF2_DISCRETE_CHANNELS = 8;

		/// <summary>
		/// Количество каналов аналогового ввода в едигинцах (банк 1)
		/// </summary>
		public const int DEF1_ANALOG_F_CHANNELS = 16;

		/// <summary>
		/// Количество каналов аналогового ввода в едигинцах (банк 2)
		/// </summary>
		public const int DEF2_ANALOG_F_CHANNELS = 32;

		/// <summary>
		/// Количество каналов аналогового ввода в едигинцах (диагностика банк 1)
		/// </summary>
		public const int DEF1_RTD_F_DEBUG = 82;

		/// <summary>
		/// Количество каналов аналогового ввода в едигинцах (диагностика банк 1)
		/// </summary>
		public const int DEF1_TC_F_DEBUG = 94;

		/// <summary>
		/// Количество каналов аналогового ввода в едигинцах (диагностика банк 2)
		/// </summary>
		public const int DEF2_RTD_F_DEBUG = 110;

		/// <summary>
		/// Количество каналов аналогового ввода в едигинцах (диагностика банк 2)
		/// </summary>
		public const int DEF2_TC_F_DEBUG = 122;

		/// <summary>
		/// Количество каналов компенсации холодного спая
		/// </summary>
		public const int DEF1_TC_CS = 153;

		/// <summary>
		/// Количество каналов компенсации холодного спая
		/// </summary>
		public const int DEF2_TC_CS = 155;

		/// <summary>
		/// Количество каналов аналогового вывода в едигинцах (диагностика банк 1)
		/// </summary>
		public const int DEF1_AO_F_DEBUG = 137;

		/// <summary>
		/// Количество каналов аналогового вывода в едигинцах (диагностика банк 2)
		/// </summary>
		public const int DEF2_AO_F_DEBUG = 145;

		/// <summary>
		/// Количество дополнительных каналов HART.
		/// </summary>
		public const int DEF1_HART_PT_F = 159;

		/// <summary>
		/// Количество дополнительных каналов HART.
		/// </summary>
		public const int DEF2_HART_PT_F = 351;

		/// <summary>
		/// Вид структуры - статус (банк 1)
		/// </summary>
		public const int DEF_STATUS = 48;

		/// <summary>
		/// Вид структуры - статус (SL и SR)
		/// </summary>
		public const int DEF_SL_SR_STATUS = 49;

		/// <summary>
		/// Вид структуры - каналы в единицах измерения, статус (банк 1)
		/// </summary>
		public const int DEF1_CH_F_STATUS = 50;

		/// <summary>
		/// Вид структуры - каналы в единицах измерения, статус (банк 2)
		/// </summary>
		public const int DEF2_CH_F_STATUS = 66;

		/// <summary>
		/// Вид структуры - дискретные входы в единицах измерения, состояние, счетчики (банк 1)
		/// </summary>
		public const int DEF1_DI_F_COUNTERS = 82;

		/// <summary>
		/// Вид структуры - дискретные входы в единицах измерения, состояние, счетчики (банк 2)
		/// </summary>
		public const int DEF2_DI_F_COUNTERS = 114;

		/// <summary>
		/// Вид структуры - значение команды
		/// </summary>
		public const int DEF_CONFIRM = 146;

		/// <summary>
		/// Вид структуры - DHCP
		/// </summary>
		public const int DEF_ETH_DHCP = 147;
		/// <summary>
		/// Вид структуры - MAC
		/// </summary>
		public const int DEF_ETH_F_MAC = 148;

		/// <summary>
		/// Вид структуры - IP-адрес
		/// </summary>
		public const int DEF_ETH_F_IP = 154;

		/// <summary>
		/// Вид структуры - маска
		/// </summary>
		public const int DEF_ETH_F_MASK = 158;

		/// <summary>
		/// Вид структуры - шлюз
		/// </summary>
		public const int DEF_ETH_F_GATE = 162;

		/// <summary>
		/// Вид структуры - Eth-таймаут
		/// </summary>
		public const int DEF_ETH_TIMEOUT = 166;

		/// <summary>
		/// Вид структуры - Eth-состояние в случае ошибки
		/// </summary>
		public const int DEF_ETH_SAFESTATE = 167;

		/// <summary>
		/// Вид структуры - ID-RS
		/// </summary>
		public const int DEF_RS1_ID = 168;

		/// <summary>
		/// Вид структуры - стоп-битов RS1
		/// </summary>
		public const int DEF_RS1_STOPBITS = 169;

		/// <summary>
		/// Вид структуры - чётности-RS1
		/// </summary>
		public const int DEF_RS1_PARITY = 170;

		/// <summary>
		/// Вид структуры - бод-RS1
		/// </summary>
		public const int DEF_RS1_BAUD = 171;

		/// <summary>
		/// Вид структуры - таймаут-RS1
		/// </summary>
		public const int DEF_RS1_TIMEOUT = 172;

		/// <summary>
		/// Вид структуры - состояние-RS1
		/// </summary>
		public const int DEF_RS1_SAFESTATE = 173;

		/// <summary>
		/// Вид структуры - ID-RS2
		/// </summary>
		public const int DEF_RS2_ID = 174;

		/// <summary>
		/// Вид структуры - стоп-битов RS2
		/// </summary>
		public const int DEF_RS2_STOPBITS = 175;

		/// <summary>
		/// Вид структуры - чётности-RS2
		/// </summary>
		public const int DEF_RS2_PARITY = 176;

		/// <summary>
		/// Вид структуры - бод-RS2
		/// </summary>
		public const int DEF_RS2_BAUD = 177;

		/// <summary>
		/// Вид структуры - таймаут-RS2
		/// </summary>
		public const int DEF_RS2_TIMEOUT = 178;

		/// <summary>
		/// Вид структуры - состояние-RS2
		/// </summary>
		public const int DEF_RS2_SAFESTATE = 179;

		/// <summary>
		/// Вид структуры - разрешение входов (банк 1)
		/// </summary>
		public const int DEF1_ENABLERS = 180;

		/// <summary>
		/// Вид структуры - разрешение входов (банк 2)
		/// </summary>
		public const int DEF2_ENABLERS = 680;

		/// <summary>
		/// Вид структуры - фильтрация вычислети.полей давление/объем (банк 1)
		/// </summary>
		public const int DEF1_FILTERPRC = 452;

		/// <summary>
		/// Вид структуры - фильтрация вычислети.полей давление/объем (банк 2)
		/// </summary>
		public const int DEF2_FILTERPRC = 952;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: направление (банк 1)
		/// </summary>
		public const int DEF1_DI_F_DIRECTION1 = 181;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: направление (банк 1)
		/// </summary>
		public const int DEF1_DI_F_DIRECTION2 = 182;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: направление (банк 2)
		/// </summary>
		public const int DEF2_DI_F_DIRECTION1 = 681;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: направление (банк 2)
		/// </summary>
		public const int DEF2_DI_F_DIRECTION2 = 682;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: время антидребезга (банк 1)
		/// </summary>
		public const int DEF1_DI_F_FILTER = 197;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: время антидребезга (банк 2)
		/// </summary>
		public const int DEF2_DI_F_FILTER = 697;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: ком.режим (банк 1)
		/// </summary>
		public const int DEF1_DI_COMTYPE = 213;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: ком.режим (банк 2)
		/// </summary>
		public const int DEF2_DI_COMTYPE = 713;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: нижний порог (банк 1)
		/// </summary>
		public const int DEF1_DI_MINTH = 214;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: верхний порог (банк 1)
		/// </summary>
		public const int DEF1_DI_MAXTH = 215;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: нижний порог (банк 2)
		/// </summary>
		public const int DEF2_DI_MINTH = 714;

		/// <summary>
		/// Вид структуры - ДИСКР.ВХОД: верхний порог (банк 2)
		/// </summary>
		public const int DEF2_DI_MAXTH = 715;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Частота ШИМ (банк 1)
		/// </summary>
		public const int DEF1_DO_SHIM_FREQ = 216;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Частота ШИМ (банк 2)
		/// </summary>
		public const int DEF2_DO_SHIM_FREQ = 716;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Заполнение ШИМ (банк 1)
		/// </summary>
		public const int DEF1_DO_F_SHIM_FILL = 217;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Заполнение ШИМ (банк 2)
		/// </summary>
		public const int DEF2_DO_F_SHIM_FILL = 717;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Активный регион (банк 1)
		/// </summary>
		public const int DEF1_DO_F_LIMIT = 233;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Активный регион (банк 2)
		/// </summary>
		public const int DEF2_DO_F_LIMIT = 733;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Состояние в случае ошибки (банк 1)
		/// </summary>
		public const int DEF1_DO_SAFEVALUE = 249;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Состояние в случае ошибки (банк 2)
		/// </summary>
		public const int DEF2_DO_SAFEVALUE = 749;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Состояние в случае ошибки (дискретная часть, банк 1)
		/// </summary>
		public const int DEF1_DO_SAFEBIT = 250;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Состояние в случае ошибки (дискретная часть, банк 2)
		/// </summary>
		public const int DEF2_DO_SAFEBIT = 750;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Состояние в случае ошибки (шиммирование, банк 1)
		/// </summary>
		public const int DEF1_DO_SAFESHIM = 251;

		/// <summary>
		/// Вид структуры - ДИСКР.ВЫХОД: Состояние в случае ошибки (шиммирование, банк 2)
		/// </summary>
		public const int DEF2_DO_SAFESHIM = 751;

		/// <summary>
		/// Вид структуры - РЕЛЕ: Активный регион (банк 1)
		/// </summary>
		public const int DEF1_RO_F_LIMIT = 252;

		/// <summary>
		/// Вид структуры - РЕЛЕ: Активный регион (банк 2)
		/// </summary>
		public const int DEF2_RO_F_LIMIT = 752;

		/// <summary>
		/// Вид структуры - РЕЛЕ: Состояние в случае ошибки (банк 1)
		/// </summary>
		public const int DEF1_RO_SAFEVALUE = 260;

		/// <summary>
		/// Вид структуры - РЕЛЕ: Состояние в случае ошибки (банк 2)
		/// </summary>
		public const int DEF2_RO_SAFEVALUE = 760;

		/// <summary>
		/// Вид структуры - РЕЛЕ:Состояние с случае ошибки (Additional) (банк 1)
		/// </summary>
		public const int DEF1_RO_SAFEBIT = 261;

		/// <summary>
		/// Вид структуры - РЕЛЕ:Состояние с случае ошибки (Additional) (банк 2)
		/// </summary>
		public const int DEF2_RO_SAFEBIT = 761;

		/// <summary>
		/// Вид структуры - RTD: тип канала (банк 1)
		/// </summary>
		public const int DEF1_RTD_F_CHTYPE = 310;

		/// <summary>
		/// Вид структуры - RTD: тип канала (банк 2)
		/// </summary>
		public const int DEF2_RTD_F_CHTYPE = 810;

		/// <summary>
		/// Вид структуры - RTD: нижний предел (банк 1)
		/// </summary>
		public const int DEF1_RTD_F_MINIMUM = 316;

		/// <summary>
		/// Вид структуры - RTD: верхний предел (банк 1)
		/// </summary>
		public const int DEF1_RTD_F_MAXIMUM = 318;

		/// <summary>
		/// Вид структуры - RTD: нижний предел (банк 2)
		/// </summary>
		public const int DEF2_RTD_F_MINIMUM = 816;


		/// <summary>
		/// Вид структуры - RTD: верхний предел (банк 2)
		/// </summary>
		public const int DEF2_RTD_F_MAXIMUM = 818;

		/// <summary>
		/// Вид структуры - RTD: сила фильтрации входа (банк 1)
		/// </summary>
		public const int DEF1_RTD_F_FILTER = 340;

		/// <summary>
		/// Вид структуры - RTD: сила фильтрации входа (банк 2)
		/// </summary>
		public const int DEF2_RTD_F_FILTER = 840;

		/// <summary>
		/// Вид структуры - TC: тип (банк 1)
		/// </summary>
		public const int DEF1_TC_F_CHTYPE = 346;

		/// <summary>
		/// Вид структуры - TC: тип (банк 2)
		/// </summary>
		public const int DEF2_TC_F_CHTYPE = 846;

		/// <summary>
		/// Вид структуры - TC: нижний предел (банк 1)
		/// </summary>
		public const int DEF1_TC_F_MINIMUM = 354;

		/// <summary>
		/// Вид структуры - TC: верхний предел (банк 1)
		/// </summary>
		public const int DEF1_TC_F_MAXIMUM = 356;

		/// <summary>
		/// Вид структуры - TC: нижний предел (банк 2)
		/// </summary>
		public const int DEF2_TC_F_MINIMUM = 854;

		/// <summary>
		/// Вид структуры - TC: верхний предел (банк 2)
		/// </summary>
		public const int DEF2_TC_F_MAXIMUM = 856;

		/// <summary>
		/// Вид структуры - TC: сила фильтрации входа (банк 1)
		/// </summary>
		public const int DEF1_TC_F_FILTER = 386;

		/// <summary>
		/// Вид структуры - TC: сила фильтрации входа (банк 2)
		/// </summary>
		public const int DEF2_TC_F_FILTER = 886;

		/// <summary>
		/// Вид структуры - TC: реакция на потерю сигнала (банк 1)
		/// </summary>
		public const int DEF1_TC_CRASH = 394;

		/// <summary>
		/// Вид структуры - TC: реакция на потерю сигнала (банк 2)
		/// </summary>
		public const int DEF2_TC_CRASH = 894;

		/// <summary>
		/// Вид структуры - CJ: смещение хол.спая (банк 1)
		/// </summary>
		public const int DEF1_TC_CS_OFFSET = 16;

		/// <summary>
		/// Вид структуры - CJ: смещение хол.спая (банк 2)
		/// </summary>
		public const int DEF2_TC_CS_OFFSET = 16;

		/// <summary>
		/// Вид структуры - CJ: сила фильтрации (банк 1)
		/// </summary>
		public const int DEF1_TC_CS_EN = 18;

		/// <summary>
		/// Вид структуры - CJ: сила фильтрации (банк 2)
		/// </summary>
		public const int DEF2_TC_CS_EN = 18;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: тип (банк 1)
		/// </summary>
		public const int DEF1_AI_F_CHTYPE = 262;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: тип (банк 2)
		/// </summary>
		public const int DEF2_AI_F_CHTYPE = 762;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: нижний предел (банк 1)
		/// </summary>
		public const int DEF1_AI_F_MINIMUM = 270;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: верхний предел (банк 1)
		/// </summary>
		public const int DEF1_AI_F_MAXIMUM = 272;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: нижний предел (банк 2)
		/// </summary>
		public const int DEF2_AI_F_MINIMUM = 770;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: верхний предел (банк 2)
		/// </summary>
		public const int DEF2_AI_F_MAXIMUM = 772;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: Сила фильтрации (банк 1)
		/// </summary>
		public const int DEF1_AI_F_FILTER = 302;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВХОД: Сила фильтрации (банк 2)
		/// </summary>
		public const int DEF2_AI_F_FILTER = 802;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: тип (банк 1)
		/// </summary>
		public const int DEF1_AO_F_CHTYPE = 395;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: тип (банк 2)
		/// </summary>
		public const int DEF2_AO_F_CHTYPE = 895;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: нижний предел (банк 1)
		/// </summary>
		public const int DEF1_AO_F_MINIMUM = 403;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: верхний предел (банк 1)
		/// </summary>
		public const int DEF1_AO_F_MAXIMUM = 405;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: нижний предел (банк 2)
		/// </summary>
		public const int DEF2_AO_F_MINIMUM = 903;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: верхний предел (банк 2)
		/// </summary>
		public const int DEF2_AO_F_MAXIMUM = 905;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: Состояние в  случае ошибки (банк 1)
		/// </summary>
		public const int DEF1_AO_F_SAFEVALUE = 435;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: Состояние в  случае ошибки (банк 2)
		/// </summary>
		public const int DEF2_AO_F_SAFEVALUE = 935;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: Состояние в  случае ошибки (Additional) (банк 1)
		/// </summary>
		public const int DEF1_AO_SAFEBIT = 451;

		/// <summary>
		/// Вид структуры - АНАЛОГ.ВЫХОД: Состояние в  случае ошибки (Additional) (банк 2)
		/// </summary>
		public const int DEF2_AO_SAFEBIT = 951;

		/// <summary>
		/// Вид структуры - HART: команда 0 (банк 1)
		/// </summary>
		public const int DEF1_HART_CMD = 452;

		/// <summary>
		/// Вид структуры - HART: команда 0 (банк 2)
		/// </summary>
		public const int DEF2_HART_CMD = 952;

		/// <summary>
		/// Вид структуры - HART: период опроса (банк 1)
		/// </summary>
		public const int DEF1_HART_PERIOD = 453;

		/// <summary>
		/// Вид структуры - HART: период опроса (банк 2)
		/// </summary>
		public const int DEF2_HART_PERIOD = 953;

		/// <summary>
		/// Вид структуры - HART: тип периода опроса (банк 1)
		/// </summary>
		public const int DEF1_HART_MODE = 454;

		/// <summary>
		/// Вид структуры - HART: тип периода опроса (банк 2)
		/// </summary>
		public const int DEF2_HART_MODE = 954;

		/// <summary>
		/// Вид структуры - HART: таблица режимов опроса (банк 1)
		/// </summary>
		public const int DEF1_HART_F_ARRAY = 455;

		/// <summary>
		/// Вид структуры - HART: таблица режимов опроса (банк 2)
		/// </summary>
		public const int DEF2_HART_F_ARRAY = 955;

		/// <summary>
		/// Вид структуры - паспорт: изделие, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_TYPE = 0;

		/// <summary>
		/// Вид структуры - паспорт: заводской номер, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_FNUM = 1;

		/// <summary>
		/// Вид структуры - паспорт: версия HW, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_HWV = 3;

		/// <summary>
		/// Вид структуры - паспорт: версия FW, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_FWV = 4;

		/// <summary>
		/// Вид структуры - паспорт: версия MW, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_MWV1 = 6;

		/// <summary>
		/// Вид структуры - паспорт: версия MW, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_MWV2 = 7;

		/// <summary>
		/// Вид структуры - паспорт: CRCs, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_CRC1 = 8;

		/// <summary>
		/// Вид структуры - паспорт: CRCs, чтение
		/// </summary>
		public const int DEF_PASSPORT_R_CRC2 = 10;

		/// <summary>
		/// Вид структуры - паспорт: FL, текст
		/// </summary>
		public const int DEF_PASSPORT_R_FL_CHT = 12;

		/// <summary>
		/// Вид структуры - паспорт: FR, текст
		/// </summary>
		public const int DEF_PASSPORT_R_FR_CHT = 28;

		/// <summary>
		/// Вид структуры - паспорт: серийный номер SL, запись
		/// </summary>
		public const int DEF_PASSPORT_W_SL = 0;

		/// <summary>
		/// Вид структуры - паспорт: серийный номер SR, запись
		/// </summary>
		public const int DEF_PASSPORT_W_SR = 1;

		/// <summary>
		/// Вид структуры - паспорт: заводской номер модуля 1, запись
		/// </summary>
		public const int DEF_PASSPORT_W_FN1 = 2;

		/// <summary>
		/// Вид структуры - паспорт: заводской номер модуля 2, запись
		/// </summary>
		public const int DEF_PASSPORT_W_FN2 = 3;

		/// <summary>
		/// Вид структуры - паспорт: MAC, запись
		/// </summary>
		public const int DEF_PASSPORT_W_F_MAC = 4;

		/// <summary>
		/// Вид структуры - паспорт: смещение даты, запись
		/// </summary>
		public const int DEF_PASSPORT_W_F_TOFFS = 10;
		#endregion

		/// <summary>
		/// Constant true: this driver always reports that calibration must be locked, whatever the
		/// slot types or connection.
		/// </summary>
		public bool IsNeedLockCalibr => true;
		private System.Threading.Thread threadTaskCircler;
		bool isTaskCircler;
	}
}
