/*
 * Probes a TCP-connected unit for its module type, reports what it finds through OnDeviceFound,
 * then signals OnFinish. The constructor wires AnalyzeAnswer to the Driver base's answer event and
 * builds one identify page whose registers describe the expected reply layout. A start or a missed
 * reply calls ReadNextAddress. On its first run it queues an identify request (function 0x11) and,
 * depending on Searcher's flags, a register read at 30000, both to address 1; any later run raises
 * OnFinish. AnalyzeAnswer classifies each reply by the function and start offset of the sent
 * packet, mapping identify data to CS1 or CS2 and the register value to an S100 or S300 module
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows.Controls;
using BelriZa.Core.Model.Devices.Base;
using Timer = System.Timers.Timer;

namespace BelriZa.Core.Model.Devices
{
	/// <summary>
	/// Shares the Driver base's send queue (AddPackToList, QueueCount, StartSend) and its answer,
	/// start and not-received events; Dispose removes the four handlers this class adds to them.
	/// </summary>
	public class SearcherTCP : Driver, IDevice
	{
		/// <summary>
		/// Index of the identify page in Pages: the constructor adds it first, and Dispose reaches
		/// it as Pages[0].
		/// </summary>
		public const int CONST_PAGEINDEX_INDENTIFY = 0;

		public bool IsNeedLockCalibr
		{
			get { return true; }
		}

		/// <summary>
		/// Detaches the four handlers attached in the constructor; it reads Pages[0], so the
		/// identify page must still be in Pages when this runs.
		/// </summary>
		public void Dispose()
		{
			onAnswer -= AnalyzeAnswer;
			Pages[0].NeedRead -= Page_NeedRead_Identify;
			onStart -= Searcher_onStart;
			onNotRecived -= Searcher_OnNotRecived;
		}

		/// <summary>
		/// Raised from AnalyzeAnswer with the driver's TCP settings and the detected module type,
		/// or Unindefined when a reply cannot be classified; it is invoked without a null check, so
		/// a handler must be attached before replies arrive.
		/// </summary>
		public event SenderStringModulDelegate OnDeviceFound;
		/// <summary>
		/// Raised by ReadNextAddress once the probe round has already been queued, or when neither
		/// search flag on Searcher is set.
		/// </summary>
		public event SenderDelegate OnFinish;
		public event SenderStringDelegate onMessage;

		public string FactoryNumber { get; }

		public string Name
		{
			get { return "searcher"; }
		}

		/// <summary>
		/// Receives a "sent =&gt; received" text for every answer passed to AnalyzeAnswer, before
		/// any classification happens.
		/// </summary>
		public event SenderStringDelegate onPackRecived;
		public event ObjectExceptionDelegate onException;
		public event SenderWindowDelegate OnWantCalibr;

		public event SenderDelegate IsTaskCirclerModed;
		public event SenderByteDelegate OnNeedChangeAddres;

		public bool IsTaskCircler { get; set; }

		public UserControl vFooter { get; }
		public UserControl vHeader { get; }

		/// <summary>
		/// Returns false for any file without using it.
		/// </summary>
		public bool SaveAs(FileInfo file)
		{
			return false;
		}

		public bool Read(FileInfo file)
		{
			return false;
		}

		public void ReadAll()
		{
		}

		/// <summary>
		/// Holds only the identify page built in the constructor.
		/// </summary>
		private List<IPage> pages = new List<IPage>();

		/// <summary>
		/// Set to the identify page at the end of the constructor.
		/// </summary>
		IPage currentPage = null;

		/// <summary>
		/// Counts probe rounds; ReadNextAddress only queues requests while this is zero and
		/// increments it when it does, so each instance probes once.
		/// </summary>
		private int addrCounter = 0;

		public List<IPage> Pages
		{
			get { return pages; }
		}

		public IPage CurrentPage { get { return currentPage; } set { currentPage = value; } }

		/// <summary>
		/// Handler for the identify page's read request: the function, offset and count arguments
		/// are ignored, and a bare 0x11 request to the current Addres is queued and sent.
		/// </summary>
		void Page_NeedRead_Identify(byte function, ushort offset, ushort count_regs)
		{
			AddPackToList(GeneratePack(new byte[] { Addres, 0x11 }));
			StartSend();
		}

		/// <summary>
		/// The address goes to the base, but ReadNextAddress later sets Addres to 1 for every
		/// probe.
		/// </summary>
		public SearcherTCP(byte _addres)
            : base(_addres)
		{
            UpdateSettingsOption = UpdateSettingsOptions.NoIP;

			// Subscribed before any request exists, so the first reply already reaches
			// AnalyzeAnswer.
			onAnswer += AnalyzeAnswer;

			// Page for function 0x11 at offset 0; its registers match the layout AnalyzeAnswer
			// reads: two-byte registers 0 to 3, then a four-byte register 4, twelve bytes in all.
			IPage page = new TPage(this, 0x11, 0, true, false, "Идентификатор", false);

            page.NeedRead += Page_NeedRead_Identify;

			pages.Add(page);

			// Manufacturer register with one allowed value, 0x3D, the same constant AnalyzeAnswer
			// tests in byte 0 of the reply.
			page.Registers.Add(0, new TRegister_Simply(page, 0, true, "Производитель", ERegValueType.UInt16, (ushort)0x3D, ERegVisionType.ComboBox)
				.AddComboBoxValue(new ComboBoxValue("Pelravio", (ushort)0x3D)) as TRegister_Simply);

			// Register 1 is split into two 8-bit children: family at bit 0 and type at bit 8.
			TRegister_Parent register = new TRegister_Parent(page, 1);

			// Family values 0x0A and 0x0B are the two AnalyzeAnswer accepts in byte 2 of an
			// identify reply.
			page.Registers.Add(1, register
				.AddChild(new TRegister_Child(page, register, 0, 8, true, "Семейство", ERegValueType.UInt8, (byte)0x0A, ERegVisionType.ComboBox)
					.AddComboBoxValue(new ComboBoxValue("CS-A", (byte)0x0A))
					.AddComboBoxValue(new ComboBoxValue("CS-AEx", (byte)0x0B)) as TRegister_Child)
				.AddChild(new TRegister_Child(page, register, 8, 8, true, "Тип", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox)
					.AddComboBoxValue(new ComboBoxValue("Базовая модель", (byte)0x00))
					.AddComboBoxValue(new ComboBoxValue("RS485", (byte)0x01)) as TRegister_Child));

			page.Registers.Add(2, new TRegister_Simply(page, 0x2, true, "Версия платы", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Version));

			page.Registers.Add(3, new TRegister_Simply(page, 0x3, true, "Версия загрузчика", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Version));

			// Four-byte firmware version at register 4, which is bytes 8 to 11 of the reply;
			// AnalyzeAnswer uses it to choose between CS1 and CS2.
			page.Registers.Add(4, new TRegister_Mega(page, 0x4, true, "Версия прошивки", ERegValueType.UInt32, (uint)0, ERegVisionType.Version));

			CurrentPage = page;

			// A start and a missed reply both lead into ReadNextAddress.
			onNotRecived += Searcher_OnNotRecived;
			onStart += Searcher_onStart;
        }

        /// <summary>
        /// Passes the count straight to the Driver base.
        /// </summary>
        public void SetCountReplaces(int count)
        {
            base.SetCountReplaces(count);
        }

        /// <summary>
        /// Runs when no reply came. With the queue empty it moves to ReadNextAddress, which after
        /// the first round raises OnFinish. Otherwise it sends the remaining packets, for example
        /// the 30000 read queued behind an unanswered 0x11 request.
        /// </summary>
        private void Searcher_OnNotRecived(object sender)
		{
			if (QueueCount == 0) ReadNextAddress();
			else StartSend();
		}

		/// <summary>
		/// Runs one probe round: the first call with a search flag set queues the requests and
		/// starts sending, and every other call raises OnFinish.
		/// </summary>
		public void ReadNextAddress()
		{
			// Every probe goes to address 1, overriding the address given to the constructor.
			Addres = 1;
			// The flags are read from the Searcher class, not from the static fields declared at
			// the end of this class.
			if (addrCounter == 0 && (Searcher.IsSearchCS || Searcher.IsSearchS100))
			{
				addrCounter++;
				if (Searcher.IsSearchCS) AddPackToList(GeneratePack(new byte[] { Addres, 0x11 }));
				// Function 0x4 request whose bytes 0x75 and 0x30 form the start 30000 (0x7530);
				// AnalyzeAnswer recognises its reply through GetFirstOffset on the sent packet.
				if (Searcher.IsSearchS100) AddPackToList(GeneratePack(new byte[] { Addres, 0x4, 0x75, 0x30, 0x00, 0x01 }));
				// When both flags are set, both packets are queued before sending begins.
				StartSend();
			}
			else
			{
                    // Ends the search: reached on any call after the first round, or when neither
                    // flag is set.
                    if (OnFinish != null)
                        OnFinish(this);
			}
		}

		void Searcher_onStart(object sender)
		{
			ReadNextAddress();
		}

		/// <summary>
		/// Handler for the base's answer event, given the sent and received packets. It returns
		/// false only for an exception reply with code 0x06 and true in every other case, reporting
		/// at most one device per reply.
		/// </summary>
		protected bool AnalyzeAnswer(Pack sPack, Pack rPack)
		{
			bool IsFinish = true;

			if (onPackRecived != null) onPackRecived(this, sPack + " => " + rPack);

            // An exception reply carries the request's function plus 128; for example, a failed
            // 0x04 request comes back as 0x84 and a failed 0x11 as 0x91.
            if (rPack.Function == (sPack.Function + 128))
			{
				// Code 0x06 returns false to the Driver base and reports no device.
				if (rPack.Buffer[rPack.ErrCodeIndex] == 0x06) return false;
				else
				{
					// Only an exception to the register read reports an Unindefined device. An
					// exception to the identify request reports nothing and leaves any queued
					// register read to answer.
					if (sPack.Function != 0x11) OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
					// With packets still queued, nothing is advanced here.
					if (QueueCount == 0) ReadNextAddress();
					return true;
				}
			}           
               
			// Holds the reply's register bytes; the indexes below are byte positions in it.
			byte[] offset = rPack.GetRegsBuffer();

			if (offset == null)
			{
				// Unlike the exception branch, this calls ReadNextAddress without checking
				// QueueCount.
				OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
				ReadNextAddress();
				return true;
			}
			else
			{
				if (sPack.Function == 0x11)
				{
					// Twelve bytes cover registers 0 to 4 as laid out on the identify page, so
					// bytes 0 to 11 can be indexed.
					if (offset.Length >= 12)
					{
						// Byte 0 must equal the manufacturer constant and byte 2 one of the two
						// family constants from the page; anything else reports Unindefined.
						if (offset[0] == 0x3D && (offset[2] == 0x0A || offset[2] == 0x0B))
						{
							// Bytes 8 to 11 are reversed before BitConverter, so on a
							// little-endian host byte 8 becomes the most significant: 01 00 03 0D
							// gives 0x0100030D, which is 16777997.
							byte[] uinbyte = new byte[] { offset[11], offset[10], offset[9], offset[8] };
							UInt32 uintt = BitConverter.ToUInt32(uinbyte, 0);
							// Values up to and including 16777997 report CS1, so 01 00 03 0D gives
							// CS1 and 01 00 03 0E (16777998) gives CS2.
							if (uintt <= 16777997)
							{
								OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.CS1);
							}
							else
							{
								OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.CS2);
							}
							IsFinish = true;
							IsFinish = true;
						}
						else
						{
							// Identify data with another manufacturer or family byte.
							OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
							IsFinish = true;
						}
					}
					else
					{
						// Identify reply shorter than twelve bytes.
						OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
						IsFinish = true;
					}
				}
				else
				{
					// The start offset is taken from the sent packet; 30000 marks the read queued
					// by ReadNextAddress.
					int first_offset = sPack.GetFirstOffset();
					if (first_offset == 30000)
					{
						// Byte 0 selects the family: 0x00 means a single S100 module decoded from
						// byte 1, and 0x30 an S300 pair. Any other byte 0, or fewer than two
						// bytes, reports Unindefined.
						if (offset.Length >= 2 && offset[0] == 0x0)
						{
							//ONE
							switch (offset[1])
							{
								// Each listed byte 1 value maps to one S100 type; values not
								// listed, such as 0x69, fall to default.
								case 0x67:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100DI);
									IsFinish = true;
									break;
								case 0x68:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100DO);
									IsFinish = true;
									break;
								case 0x70:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100RO);
									IsFinish = true;
									break;
								case 0x65:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100AI);
									IsFinish = true;
									break;
								case 0x6A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100RTD);
									IsFinish = true;
									break;
								case 0x6B:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100TC);
									IsFinish = true;
									break;
								case 0x66:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100AO);
									IsFinish = true;
									break;
								case 0x6C:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100UI);
									IsFinish = true;
									break;
								case 0x6D:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S100UAI);
									IsFinish = true;
									break;
								default:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
									break;

							}
						}
						else if (offset.Length >= 2 && offset[0] == 0x30)
						{
							//ONE/ONE expansion
							switch (offset[1])
							{
								// Byte 1 packs two slots. The low nibble names the first part of
								// the S300 type and the high nibble the second, both using 0 None,
								// 1 DI, 2 DO, 3 RO, 4 RTD, 5 TC, 6 AI, 7 AIh, 8 AO, 9 AOh, A AIh4;
								// for example, 0x21 gives DI then DO.
								case 0:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_None);
									IsFinish = true;
									break;
								case 0x10:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_DI);
									IsFinish = true;
									break;
								case 0x20:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_DO);
									IsFinish = true;
									break;
								case 0x30:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_RO);
									IsFinish = true;
									break;
								case 0x40:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_RTD);
									IsFinish = true;
									break;
								case 0x50:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_TC);
									IsFinish = true;
									break;
								case 0x60:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_AI);
									IsFinish = true;
									break;
								case 0x70:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_AIh);
									IsFinish = true;
									break;
								case 0x80:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_AO);
									IsFinish = true;
									break;
								case 0x90:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_AOh);
									IsFinish = true;
									break;
								case 0xA0:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_None_AIh4);
									IsFinish = true;
									break;

								// Low nibble 1: first part DI, second part from the high nibble.
								case 0x1:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_None);
									IsFinish = true;
									break;
								case 0x11:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_DI);
									IsFinish = true;
									break;
								case 0x21:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_DO);
									IsFinish = true;
									break;
								case 0x31:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_RO);
									IsFinish = true;
									break;
								case 0x41:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_RTD);
									IsFinish = true;
									break;
								case 0x51:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_TC);
									IsFinish = true;
									break;
								case 0x61:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_AI);
									IsFinish = true;
									break;
								case 0x71:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_AIh);
									IsFinish = true;
									break;
								case 0x81:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_AO);
									IsFinish = true;
									break;
								case 0x91:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_AOh);
									IsFinish = true;
									break;
								case 0xA1:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DI_AIh4);
									IsFinish = true;
									break;

								// Low nibble 2: first part DO.
								case 0x2:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_None);
									IsFinish = true;
									break;
								case 0x12:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_DI);
									IsFinish = true;
									break;
								case 0x22:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_DO);
									IsFinish = true;
									break;
								case 0x32:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_RO);
									IsFinish = true;
									break;
								case 0x42:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_RTD);
									IsFinish = true;
									break;
								case 0x52:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_TC);
									IsFinish = true;
									break;
								case 0x62:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_AI);
									IsFinish = true;
									break;
								case 0x72:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_AIh);
									IsFinish = true;
									break;
								case 0x82:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_AO);
									IsFinish = true;
									break;
								case 0x92:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_AOh);
									IsFinish = true;
									break;
								case 0xA2:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_DO_AIh4);
									IsFinish = true;
									break;

								// Low nibble 3: first part RO.
								case 0x3:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_None);
									IsFinish = true;
									break;
								case 0x13:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_DI);
									IsFinish = true;
									break;
								case 0x23:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_DO);
									IsFinish = true;
									break;
								case 0x33:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_RO);
									IsFinish = true;
									break;
								case 0x43:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_RTD);
									IsFinish = true;
									break;
								case 0x53:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_TC);
									IsFinish = true;
									break;
								case 0x63:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_AI);
									IsFinish = true;
									break;
								case 0x73:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_AIh);
									IsFinish = true;
									break;
								case 0x83:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_AO);
									IsFinish = true;
									break;
								case 0x93:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_AOh);
									IsFinish = true;
									break;
								case 0xA3:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RO_AIh4);
									IsFinish = true;
									break;

								// Low nibble 4: first part RTD.
								case 0x4:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_None);
									IsFinish = true;
									break;
								case 0x14:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_DI);
									IsFinish = true;
									break;
								case 0x24:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_DO);
									IsFinish = true;
									break;
								case 0x34:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_RO);
									IsFinish = true;
									break;
								case 0x44:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_RTD);
									IsFinish = true;
									break;
								case 0x54:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_TC);
									IsFinish = true;
									break;
								case 0x64:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_AI);
									IsFinish = true;
									break;
								case 0x74:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_AIh);
									IsFinish = true;
									break;
								case 0x84:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_AO);
									IsFinish = true;
									break;
								case 0x94:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_AOh);
									IsFinish = true;
									break;
								case 0xA4:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_RTD_AIh4);
									IsFinish = true;
									break;

								// Low nibble 5: first part TC.
								case 0x5:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_None);
									IsFinish = true;
									break;
								case 0x15:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_DI);
									IsFinish = true;
									break;
								case 0x25:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_DO);
									IsFinish = true;
									break;
								case 0x35:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_RO);
									IsFinish = true;
									break;
								case 0x45:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_RTD);
									IsFinish = true;
									break;
								case 0x55:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_TC);
									IsFinish = true;
									break;
								case 0x65:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_AI);
									IsFinish = true;
									break;
								case 0x75:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_AIh);
									IsFinish = true;
									break;
								case 0x85:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_AO);
									IsFinish = true;
									break;
								case 0x95:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_AOh);
									IsFinish = true;
									break;
								case 0xA5:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_TC_AIh4);
									IsFinish = true;
									break;

								// Low nibble 6: first part AI.
								case 0x6:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_None);
									IsFinish = true;
									break;
								case 0x16:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_DI);
									IsFinish = true;
									break;
								case 0x26:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_DO);
									IsFinish = true;
									break;
								case 0x36:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_RO);
									IsFinish = true;
									break;
								case 0x46:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_RTD);
									IsFinish = true;
									break;
								case 0x56:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_TC);
									IsFinish = true;
									break;
								case 0x66:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_AI);
									IsFinish = true;
									break;
								case 0x76:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_AIh);
									IsFinish = true;
									break;
								case 0x86:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_AO);
									IsFinish = true;
									break;
								case 0x96:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_AOh);
									IsFinish = true;
									break;
								case 0xA6:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AI_AIh4);
									IsFinish = true;
									break;

								// Low nibble 7: first part AIh.
								case 0x7:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_None);
									IsFinish = true;
									break;
								case 0x17:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_DI);
									IsFinish = true;
									break;
								case 0x27:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_DO);
									IsFinish = true;
									break;
								case 0x37:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_RO);
									IsFinish = true;
									break;
								case 0x47:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_RTD);
									IsFinish = true;
									break;
								case 0x57:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_TC);
									IsFinish = true;
									break;
								case 0x67:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_AI);
									IsFinish = true;
									break;
								case 0x77:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_AIh);
									IsFinish = true;
									break;
								case 0x87:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_AO);
									IsFinish = true;
									break;
								case 0x97:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_AOh);
									IsFinish = true;
									break;
								case 0xA7:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh_AIh4);
									IsFinish = true;
									break;

								// Low nibble 8: first part AO.
								case 0x8:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_None);
									IsFinish = true;
									break;
								case 0x18:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_DI);
									IsFinish = true;
									break;
								case 0x28:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_DO);
									IsFinish = true;
									break;
								case 0x38:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_RO);
									IsFinish = true;
									break;
								case 0x48:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_RTD);
									IsFinish = true;
									break;
								case 0x58:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_TC);
									IsFinish = true;
									break;
								case 0x68:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_AI);
									IsFinish = true;
									break;
								case 0x78:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_AIh);
									IsFinish = true;
									break;
								case 0x88:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_AO);
									IsFinish = true;
									break;
								case 0x98:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_AOh);
									IsFinish = true;
									break;
								case 0xA8:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AO_AIh4);
									IsFinish = true;
									break;

								// Low nibble 9: first part AOh.
								case 0x9:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_None);
									IsFinish = true;
									break;
								case 0x19:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_DI);
									IsFinish = true;
									break;
								case 0x29:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_DO);
									IsFinish = true;
									break;
								case 0x39:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_RO);
									IsFinish = true;
									break;
								case 0x49:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_RTD);
									IsFinish = true;
									break;
								case 0x59:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_TC);
									IsFinish = true;
									break;
								case 0x69:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_AI);
									IsFinish = true;
									break;
								case 0x79:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_AIh);
									IsFinish = true;
									break;
								case 0x89:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_AO);
									IsFinish = true;
									break;
								case 0x99:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_AOh);
									IsFinish = true;
									break;
								case 0xA9:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AOh_AIh4);
									IsFinish = true;
									break;

								// Low nibble 0xA, the highest handled: first part AIh4. Any byte
								// with a nibble from 0xB to 0xF reaches default.
								case 0xA:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_None);
									IsFinish = true;
									break;
								case 0x1A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_DI);
									IsFinish = true;
									break;
								case 0x2A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_DO);
									IsFinish = true;
									break;
								case 0x3A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_RO);
									IsFinish = true;
									break;
								case 0x4A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_RTD);
									IsFinish = true;
									break;
								case 0x5A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_TC);
									IsFinish = true;
									break;
								case 0x6A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_AI);
									IsFinish = true;
									break;
								case 0x7A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_AIh);
									IsFinish = true;
									break;
								case 0x8A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_AO);
									IsFinish = true;
									break;
								case 0x9A:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_AOh);
									IsFinish = true;
									break;
								case 0xAA:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.S300_AIh4_AIh4);
									IsFinish = true;
									break;
								// For example, 0x0B or 0xB0 lands here and reports Unindefined.
								default:
									OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
									break;
							}
						}
						else OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
							
					}
					else
					{
						// A read at any other start offset is reported as Unindefined.
						OnDeviceFound(this, driverTCP.Settings_TCP_IP, Searcher.ModulTypes.Unindefined);
						IsFinish = true;
					}
				}
			}

			if (!IsFinish)
			{
				ReadNextAddress();
			}

			// Every reply that gets past the exception and null checks returns true.
			return true;
		}

		/// <summary>
		/// Static, so one value is shared by all instances; both start as true.
		/// </summary>
		public static bool IsSearchCS = true;
		public static bool IsSearchS100 = true;

	}
}
