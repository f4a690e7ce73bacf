/*
 * Configures a panel over a serial link at 115200 baud, 8 data bits, no parity and one stop bit,
 * and keeps its settings in a Setingan object that moves between the form controls, a JSON .mut
 * file and the panel. ToDataSetingan checks the form and builds a Setingan, and LoadSetingan
 * pushes one back into the controls. Kirim sends every field to the panel as fixed 37-byte packets
 * and ends with a 5-byte save command. Ambil runs Detect to pick the port that answers a probe,
 * then requests each field with a 5-byte packet and waits briefly for the reply. The setingan
 * field is the shared current state: loading and saving a file replace it, and Ambil overwrites
 * its members in place. The numeric values of arah, variabel and sub_variabel make up the leading
 * bytes of every packet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Microsoft.Win32;

namespace Mutant
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Each member's numeric value is written as byte 1 of every outgoing packet, so reordering
        /// or inserting members changes what is sent for every later field. The trailing numbers
        /// record those values, from IdPanel = 1 to LoraChannel = 24.
        /// </summary>
        private enum variabel
        {
            /// <summary>
            /// Value 0. No packet in the shown code is built with this member.
            /// </summary>
            None,
            IdPanel,            //1
            Site,               //2
            KontakPerson,       //3
            KontakTelp,         //4
            IdSite,             //5
            IdDistrik,          //6
            KodeAset,           //7
            KodeAkuntansi,      //8
            NamaZona,           //9
            JenisInput,         //10
            AmbangBatas,        //11
            Aktuator,           //12
            NamaSupervisory,    //13
            Proses,             //14
            JumlahProses,       //15
            AktifkanIOT,        //16
            SSID,               //17
            PasswordWifi,       //18
            BrokerMQTT,         //19
            UserMQTT,           //20
            PasswordMQTT,       //21
            ExtendedDisplay,    //22
            LoraAddress,        //23
            LoraChannel,        //24
        }

        /// <summary>
        /// Written as byte 2 of a packet. Only Proses packets set it to a non-zero value (1 to 6),
        /// to say which part of a process slot is meant. Every other field sends 0 here.
        /// </summary>
        private enum sub_variabel
        {
            None,
            Proses_apakah_digunakan,
            Proses_DetectorOrSupervisory,
            Proses_RelasiInput,
            Proses_Input,
            Proses_Output,
            Proses_DelayRilis,
        }

        /// <summary>
        /// Written as byte 0 of every packet. kirim (0) writes one item, terima (1) asks the panel
        /// for one item, saving (2) follows the full set of writes in Kirim, and detect (3) is the
        /// probe used by Detect.
        /// </summary>
        private enum arah
        {
            kirim,
            terima,
            saving,
            detect,
            ambang
        }

        /// <summary>
        /// Used only by generate_setting to close one key/value text record.
        /// </summary>
        public static char paket_splitter = '\r';
        /// <summary>
        /// Separates key from value in the text record built by generate_setting.
        /// </summary>
        public static char data_splitter = '~';
        public static string versi = "3.0";

        ObservableCollection<Kejadian> daftarKejadian = new ObservableCollection<Kejadian>();

        public List<byte[]> daftar_evenlog;

        /// <summary>
        /// Turns outgoing strings into bytes in Kirim_item, so a non-ASCII character takes more
        /// than one of the 32 payload bytes.
        /// </summary>
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

        /// <summary>
        /// The window's current settings. Load_Click and Save_Click replace the whole object, while
        /// Ambil writes into its arrays and fields in place and then shows it with LoadSetingan.
        /// </summary>
        private Setingan setingan = new Setingan();

        byte[] array_byte_IP = new byte[4];
        byte[] array_byte_gateway = new byte[4];
        byte[] array_byte_subnet = new byte[4];
        byte[] array_byte_primaryDNS = new byte[4];
        byte[] array_byte_secondaryDNS = new byte[4];

        /// <summary>
        /// Kept as a single instance and refilled by get_port_name, so the combo box stays bound to
        /// the same collection after each refresh.
        /// </summary>
        private ObservableCollection<string> List_ports = new ObservableCollection<string>();

        public MainWindow()
        {
            // Must run before anything touches the named controls.
            InitializeComponent();

            // Inisialisasi array
            setingan.NamaZona = new string[16];
            // Ambil assigns into these arrays by index without creating them, so they are sized
            // here: 16 zones, 16 supervisory names and 32 actuators. Without this, a read from the
            // panel before any file load or save would fail on the first assignment.
            setingan.NamaSupervisory = new string[16];
            setingan.Aktuator = new string[32];
            // JenisInput and AmbangBatas likewise need 16 slots each for Ambil's per-index writes.
            setingan.JenisInput = new int[16];
            setingan.AmbangBatas = new int[16];
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            var combo_uart = sender as ComboBox;
            var selectedUart = combo_uart.SelectedItem as ComboBoxItem;
        }

        /// <summary>
        /// Rebuilds the port list from the names the system reports when called. Clearing first
        /// means ports that have gone away drop out of the combo box.
        /// </summary>
        public void get_port_name()
        {
            var ports = SerialPort.GetPortNames();

            List_ports.Clear();
            foreach (var port in ports)
            {
                List_ports.Add(port);
            }
            combo_port.ItemsSource = List_ports;
        }

        /// <summary>
        /// Refreshing on every open lets ports plugged in after start-up show up without a restart.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            get_port_name();
        }

        /// <summary>
        /// Sends one text item as a 37-byte packet: byte 0 direction, byte 1 variable, byte 2
        /// sub-variable, byte 3 index, byte 4 payload length, then up to 32 payload bytes. The
        /// jumlah argument is replaced by the encoded length, so the value the caller passes has no
        /// effect. Bytes 37 to 39 of the buffer are never sent.
        /// </summary>
        public void Kirim_item(SerialPort xport,string xdata,byte xarah,byte xvariabel,byte xsub_variabel,byte xindex,byte jumlah)
        {
            byte[] data = new byte[40];
            data[0] = xarah;
            data[1] = xvariabel;
            data[2] = xsub_variabel;
            data[3] = xindex;
            byte[] teks = encoding.GetBytes(xdata);
            // Caps the payload at 32 bytes. For example, "Gudang" encodes to 6 bytes, so byte 4 is
            // 6 and bytes 11 to 36 stay zero. A 40-byte string is cut to its first 32 bytes.
            jumlah = (byte)Math.Min(teks.Length, 32);
            data[4] = jumlah;

            Array.Copy(teks, 0, data, 5, jumlah);

            // Always 37 bytes whatever the text length, so the receiver sees a fixed frame size.
            // Unused payload bytes go out as zeros.
            xport.Write(data, 0, 37);
        }

        /// <summary>
        /// Same 37-byte frame as Kirim_item, with length 1 and the single value in byte 5. Callers
        /// cast ints to byte, so a value such as 300 arrives as 44.
        /// </summary>
        public void Kirim_item_byte(SerialPort xport, byte xdata, byte xarah, byte xvariabel, byte xsub_variabel, byte xindex)
        {
            byte[] data = new byte[40];
            data[0] = xarah;
            data[1] = xvariabel;
            data[2] = xsub_variabel;
            data[3] = xindex;
            data[4] = 1;
            data[5] = xdata;


            xport.Write(data, 0, 37);
        }

        /// <summary>
        /// Same 37-byte frame, but byte 4 carries a second index instead of a length, for example
        /// the input or output number inside a process slot. Byte 5 is 1 for true and 0 for false.
        /// </summary>
        public void Kirim_item_bool(SerialPort xport, bool xdata, byte xarah, byte xvariabel, byte xsub_variabel, byte xindex, byte xsub_index)
        {
            byte[] data = new byte[40];
            data[0] = xarah;
            data[1] = xvariabel;
            data[2] = xsub_variabel;
            data[3] = xindex;
            data[4] = xsub_index;
            if(xdata)
            {
                data[5] = 1;
            }
            else
            {
                data[5] = 0;
            }
            

            xport.Write(data, 0, 37);
        }

        /// <summary>
        /// Writes the whole form to the panel in a fixed order and then sends the save command. The
        /// port is opened before the form is checked, so a form that fails validation closes the
        /// port and returns without sending anything.
        /// </summary>
        private void Kirim(object sender, RoutedEventArgs e)
        {
            if (combo_port.SelectedItem == null)
            {
                MessageBox.Show("Port belum dipilih");
                return;
            }
            using (SerialPort port = new SerialPort(combo_port.SelectedItem.ToString()))
            {
                port.BaudRate = 115200;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;

                // If Open throws, the port is closed and opened once more. A second failure is not
                // caught and leaves the handler.
                try
                {
                    port.Open();
                }
                catch (Exception)
                {
                    port.Close();
                    port.Open();
                }

                // Returns null after showing its own message when a field is invalid, so no
                // further message is needed here.
                var settingan = ToDataSetingan();
                if (settingan == null)
                {
                    try
                    {
                        port.Close();
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }

                // The scalar text fields go first. Each call sends one packet with index 0.
                Kirim_item(port, settingan.IdPanel, 0, (byte)variabel.IdPanel, 0, 0, (byte)settingan.IdPanel.Length);
                Kirim_item(port, settingan.Site, 0, (byte)variabel.Site, 0, 0, (byte)settingan.Site.Length);
                Kirim_item(port, settingan.KontakPerson, 0, (byte)variabel.KontakPerson, 0, 0, (byte)settingan.KontakPerson.Length);
                Kirim_item(port, settingan.KontakTelp, 0, (byte)variabel.KontakTelp, 0, 0, (byte)settingan.KontakTelp.Length);
                Kirim_item(port, settingan.IdSite, 0, (byte)variabel.IdSite, 0, 0, (byte)settingan.IdSite.Length);
                Kirim_item(port, settingan.IdDistrik, 0, (byte)variabel.IdDistrik, 0, 0, (byte)settingan.IdDistrik.Length);
                Kirim_item(port, settingan.KodeAset, 0, (byte)variabel.KodeAset, 0, 0, (byte)settingan.KodeAset.Length);
                Kirim_item(port, settingan.KodeAkuntansi, 0, (byte)variabel.KodeAkuntansi, 0, 0, (byte)settingan.KodeAkuntansi.Length);

                // One packet per zone name, with the zone number 0 to 15 in byte 3. The same
                // pattern follows for the 16 supervisory names and the 32 actuator names.
                for (int i = 0; i < 16; i++)
                {
                    Kirim_item(port, settingan.NamaZona[i], 0, (byte)variabel.NamaZona, 0, (byte)i, (byte)settingan.NamaZona[i].Length);
                }

                for (int i = 0; i < 16; i++)
                {
                    Kirim_item(port, settingan.NamaSupervisory[i], 0, (byte)variabel.NamaSupervisory, 0, (byte)i, (byte)settingan.NamaSupervisory[i].Length);
                }

                for (int i = 0; i < 32; i++)
                {
                    Kirim_item(port, settingan.Aktuator[i], 0, (byte)variabel.Aktuator, 0, (byte)i, (byte)settingan.Aktuator[i].Length);
                }
                // The input type is the combo box index cast to byte. A combo box with nothing
                // selected gives -1, which goes out as 255.
                for (int i = 0; i < 16; i++)
                {
                    Kirim_item_byte(port, (byte)settingan.JenisInput[i], 0, (byte)variabel.JenisInput, 0, (byte)i);
                }

                // Thresholds are sent as a single byte, so only values 0 to 255 arrive unchanged.
                // For example, 256 arrives as 0.
                for (int i = 0; i < 16; i++)
                {
                    Kirim_item_byte(port, (byte)settingan.AmbangBatas[i], 0, (byte)variabel.AmbangBatas, 0, (byte)i);
                }

                Kirim_item_byte(port, (byte)settingan.JumlahProses, 0, (byte)variabel.JumlahProses, 0, 0);
                // The IOT flag goes through the bool frame with both indices 0.
                Kirim_item_bool(port, settingan.AktifkanIOT, 0, (byte)variabel.AktifkanIOT, 0, 0, 0);
                Kirim_item_byte(port, settingan.ExtendedDisplay, 0, (byte)variabel.ExtendedDisplay, 0, 0);
                Kirim_item_byte(port, settingan.LoraAddress, 0, (byte)variabel.LoraAddress, 0, 0);
                Kirim_item_byte(port, settingan.LoraChannel, 0, (byte)variabel.LoraChannel, 0, 0);

                Kirim_item(port, settingan.SSID, 0, (byte)variabel.SSID, 0, 0, (byte)settingan.SSID.Length);
                Kirim_item(port, settingan.PasswordWifi, 0, (byte)variabel.PasswordWifi, 0, 0, (byte)settingan.PasswordWifi.Length);
                Kirim_item(port, settingan.BrokerMQTT, 0, (byte)variabel.BrokerMQTT, 0, 0, (byte)settingan.BrokerMQTT.Length);
                Kirim_item(port, settingan.UserMQTT, 0, (byte)variabel.UserMQTT, 0, 0, (byte)settingan.UserMQTT.Length);
                Kirim_item(port, settingan.PasswordMQTT, 0, (byte)variabel.PasswordMQTT, 0, 0, (byte)settingan.PasswordMQTT.Length);

                // All 32 process slots are written every time. Slots from JumlahProses upward are
                // overwritten with all-false inputs and outputs, a false used flag and a release
                // delay of 100, so processes removed in the form are cleared on the panel too.
                // Each slot takes 52 packets (16 inputs, 32 outputs, 3 flags and a delay), which
                // comes to 1664 packets for the process section alone.
                for (int i = 0; i < 32; i++)
                {
                    if (i < settingan.JumlahProses)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            // Byte 3 holds the process number i and byte 4 the input number j.
                            Kirim_item_bool(port, settingan.Proses[i].Input[j], 0, (byte)variabel.Proses, (int)sub_variabel.Proses_Input, (byte)i, (byte)j);
                        }
                        for (int j = 0; j < 32; j++)
                        {
                            Kirim_item_bool(port, settingan.Proses[i].Output[j], 0, (byte)variabel.Proses, (int)sub_variabel.Proses_Output, (byte)i, (byte)j);
                        }
                        Kirim_item_bool(port, settingan.Proses[i].apakah_digunakan, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_apakah_digunakan, (byte)i, 0);
                        Kirim_item_bool(port, settingan.Proses[i].DetectorOrSupervisory, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_DetectorOrSupervisory, (byte)i, 0);
                        Kirim_item_bool(port, settingan.Proses[i].RelasiInput, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_RelasiInput, (byte)i, 0);

                        // The delay is sent as one byte with no second index, so delays above 255
                        // wrap.
                        Kirim_item_byte(port, (byte)settingan.Proses[i].DelayRilis, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_DelayRilis, (byte)i);
                    }
                    else
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            Kirim_item_bool(port, false, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_Input, (byte)i, (byte)j);
                        }
                        for (int j = 0; j < 32; j++)
                        {
                            Kirim_item_bool(port, false, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_Output, (byte)i, (byte)j);
                        }
                        Kirim_item_bool(port, false, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_apakah_digunakan, (byte)i, 0);
                        Kirim_item_bool(port, false, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_DetectorOrSupervisory, (byte)i, 0);
                        Kirim_item_bool(port, false, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_RelasiInput, (byte)i, 0);
                        Kirim_item_byte(port, 100, 0, (byte)variabel.Proses, (int)sub_variabel.Proses_DelayRilis, (byte)i);
                    }
                }

                // The closing save command: direction saving followed by four zero bytes. It is
                // sent only after every item packet has been written.
                byte[] data = new byte[5];
                data[0] = (byte)arah.saving;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
                port.Write(data, 0, 5);

                // Errors while closing are swallowed, so the "Ok" message still appears.
                try
                {
                    port.Close();
                }
                catch (Exception)
                {
                }

                MessageBox.Show("Ok");
            }
        }

        /// <summary>
        /// Reads every setting from the panel into setingan and then shows it in the form. Detect
        /// runs first and selects the port that answered the probe, so the port check below sees
        /// that selection. Items are requested one by one, each with its own 5-byte request.
        /// </summary>
        private void Ambil(object sender, RoutedEventArgs e)
        {
            try
            {
                Detect(null, null);
            }
            catch (Exception)
            {

                throw;
            }
            if (combo_port.SelectedItem == null)
            {
                MessageBox.Show("Port belum dipilih");
                return;
            }
            
            using (SerialPort port = new SerialPort(combo_port.SelectedItem.ToString()))
            {
                port.BaudRate = 115200;
                port.DataBits = 8;

                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                // Each single-byte read waits at most 500 ms. A timeout ends the whole read
                // through the TimeoutException handler below.
                port.ReadTimeout = 500;

                try
                {
                    port.Open();
                }
                catch (Exception)
                {
                    port.Close();
                    port.Open();
                }



                try
                {
                    // The panel pads text with NUL characters, which Trim leaves in place, hence
                    // the extra TrimEnd('\0').
                    setingan.IdPanel = baca_seting_string(port, (byte)variabel.IdPanel).TrimEnd('\0');
                    setingan.Site = baca_seting_string(port, (byte)variabel.Site).TrimEnd('\0');
                    setingan.KontakPerson = baca_seting_string(port, (byte)variabel.KontakPerson).TrimEnd('\0');
                    setingan.KontakTelp = baca_seting_string(port, (byte)variabel.KontakTelp).TrimEnd('\0');
                    setingan.IdSite = baca_seting_string(port, (byte)variabel.IdSite).TrimEnd('\0');
                    setingan.IdDistrik = baca_seting_string(port, (byte)variabel.IdDistrik).TrimEnd('\0');
                    setingan.KodeAset = baca_seting_string(port, (byte)variabel.KodeAset).TrimEnd('\0');
                    setingan.KodeAkuntansi = baca_seting_string(port, (byte)variabel.KodeAkuntansi).TrimEnd('\0');

                    // The four per-input values are requested interleaved for each i, not as four
                    // separate passes.
                    for (int i = 0; i < 16; i++)
                    {
                        setingan.NamaZona[i] = baca_seting_string_array(port, (byte)variabel.NamaZona, (byte)i).TrimEnd('\0');
                        setingan.NamaSupervisory[i] = baca_seting_string_array(port, (byte)variabel.NamaSupervisory, (byte)i).TrimEnd('\0');
                        // This overload reduces the reply to 0 or 1, so any non-zero input type
                        // read back from the panel becomes 1.
                        setingan.JenisInput[i] = baca_seting_int_array(port, (byte)variabel.JenisInput, (byte)i);
                        setingan.AmbangBatas[i] = baca_seting_ambangbatas_array(port, (byte)variabel.AmbangBatas, (byte)i);
                    }
                    for (int i = 0; i < 32; i++)
                    {
                        setingan.Aktuator[i] = baca_seting_string_array(port, (byte)variabel.Aktuator, (byte)i).TrimEnd('\0');
                    }

                    // JumlahProses is a raw byte from 0 to 255. It sizes the Proses array below,
                    // and only that many slots are requested.
                    setingan.JumlahProses = baca_seting_int(port, (byte)variabel.JumlahProses);
                    setingan.AktifkanIOT = baca_seting_bool(port, (byte)variabel.AktifkanIOT,0,0,0);

                    setingan.ExtendedDisplay = (byte)baca_seting_int(port, (byte)variabel.ExtendedDisplay);
                    setingan.LoraAddress = (byte)baca_seting_int(port, (byte)variabel.LoraAddress);
                    setingan.LoraChannel = (byte)baca_seting_int(port, (byte)variabel.LoraChannel);

                    setingan.SSID = baca_seting_string(port, (byte)variabel.SSID).TrimEnd('\0');
                    setingan.PasswordWifi = baca_seting_string(port, (byte)variabel.PasswordWifi).TrimEnd('\0');
                    setingan.BrokerMQTT = baca_seting_string(port, (byte)variabel.BrokerMQTT).TrimEnd('\0');
                    setingan.UserMQTT = baca_seting_string(port, (byte)variabel.UserMQTT).TrimEnd('\0');
                    setingan.PasswordMQTT = baca_seting_string(port, (byte)variabel.PasswordMQTT).TrimEnd('\0');

                    // The array holds only the slots in use, unlike ToDataSetingan, which always
                    // makes 32. apakah_digunakan is never requested, so it keeps its default in
                    // every slot read here.
                    setingan.Proses = new SettingProses[setingan.JumlahProses];
                    for (int i = 0; i < setingan.JumlahProses; i++)
                    {
                        setingan.Proses[i] = new SettingProses();
                        setingan.Proses[i].Input = new bool[16];
                        for(int j = 0; j < 16;j++)
                        {
                            setingan.Proses[i].Input[j] = baca_seting_bool(port, (byte)variabel.Proses, (byte)sub_variabel.Proses_Input, (byte)i, (byte)j);
                        }
                        // Uses the five-argument overload, which returns the raw byte (0 to 255)
                        // rather than 0 or 1.
                        setingan.Proses[i].DelayRilis = baca_seting_int_array(port, (byte)variabel.Proses, (byte)sub_variabel.Proses_DelayRilis, (byte)i, 0);
                        setingan.Proses[i].DetectorOrSupervisory = baca_seting_bool(port, (byte)variabel.Proses,(byte)sub_variabel.Proses_DetectorOrSupervisory, (byte)i,0);
                        setingan.Proses[i].RelasiInput = baca_seting_bool(port, (byte)variabel.Proses, (byte)sub_variabel.Proses_RelasiInput, (byte)i, 0);
                        setingan.Proses[i].Output = new bool[32];
                        for (int j = 0; j < 32; j++)
                        {
                            setingan.Proses[i].Output[j] = baca_seting_bool(port, (byte)variabel.Proses, (byte)sub_variabel.Proses_Output, (byte)i, (byte)j);
                        }
                    }
                }
                catch (TimeoutException)
                {
                    MessageBox.Show("Panel tidak menjawab");
                    return;
                }
            }
            
            MessageBox.Show("Ok");
            // Runs after the port has been disposed and copies the values just read into the
            // controls.
            LoadSetingan(setingan);

        }

        /// <summary>
        /// Sends a read request with index 0 and returns whatever text has arrived 5 ms later.
        /// ReadExisting does not wait for ReadTimeout, so a reply that is slower or split across
        /// chunks comes back short or empty rather than throwing.
        /// </summary>
        public string baca_seting_string(SerialPort xport,byte xvariabel)
        {
            // Clears leftover bytes from earlier exchanges so they are not mixed into this reply.
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = 0;
            data[3] = 0;
            data[4] = 0;

            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            // Decodes with the port's Encoding, which this code never sets, unlike the UTF-8 used
            // for writing. Trim removes whitespace but not NUL padding.
            return xport.ReadExisting().Trim();
        }
        /// <summary>
        /// Returns one raw reply byte (0 to 255). ReadByte blocks up to ReadTimeout and throws
        /// TimeoutException if nothing arrives.
        /// </summary>
        public int baca_seting_int(SerialPort xport, byte xvariabel)
        {
            
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = 0;
            data[3] = 0;
            data[4] = 0;

            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            return xport.ReadByte();
        }

        /// <summary>
        /// Same as baca_seting_string but with the element index in byte 3. It returns the text
        /// without trimming, so callers strip the NUL padding.
        /// </summary>
        public string baca_seting_string_array(SerialPort xport, byte xvariabel,byte xindex)
        {
                  
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = 0;
            data[3] = xindex;
            data[4] = 0;

            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            return xport.ReadExisting();
        }

        /// <summary>
        /// Requests an indexed item and reduces the reply to 0 or 1. For example, a reply of 0
        /// gives 0, and replies of 1 or 7 both give 1.
        /// </summary>
        public int baca_seting_int_array(SerialPort xport, byte xvariabel, byte xindex)
        {
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = 0;
            data[3] = xindex;
            data[4] = 0;

            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            if (xport.ReadByte() == 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Requests one threshold by index and returns the raw reply byte, 0 to 255.
        /// </summary>
        public int baca_seting_ambangbatas_array(SerialPort xport, byte xvariabel, byte xindex)
        {
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = 0;
            data[3] = xindex;
            data[4] = 0;

            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            return xport.ReadByte();
        }

        /// <summary>
        /// Five-byte request that fills every address byte (variable, sub-variable, slot,
        /// sub-index) and returns the raw reply byte.
        /// </summary>
        public int baca_seting_int_array(SerialPort xport, byte xvariabel, byte xsubvariabel,byte varindex,byte subvarindex)
        {
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = xsubvariabel;
            data[3] = varindex;
            data[4] = subvarindex;
            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            return xport.ReadByte();
        }

        /// <summary>
        /// Same addressing as the five-argument int read. Any non-zero reply byte means true.
        /// </summary>
        public bool baca_seting_bool(SerialPort xport, byte xvariabel, byte xsubvariabel, byte varindex, byte subvarindex)
        {
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = xsubvariabel;
            data[3] = varindex;
            data[4] = subvarindex;

            xport.Write(data, 0, 5);
            Thread.Sleep(5);
            if (xport.ReadByte() == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Text read with full process addressing. It waits 20 ms instead of 5 before taking
        /// whatever text has arrived.
        /// </summary>
        public string baca_seting_string_proses(SerialPort xport, byte xvariabel,byte xsubvariabel, byte xindex_variabel, byte xindex_sub_variabel)
        {
            xport.DiscardInBuffer();
            xport.DiscardOutBuffer();

            byte[] data = new byte[5];
            data[0] = (byte)arah.terima;
            data[1] = xvariabel;
            data[2] = xsubvariabel;
            data[3] = xindex_variabel;
            data[4] = xindex_sub_variabel;

            xport.Write(data, 0, 5);
            Thread.Sleep(20);
            return xport.ReadExisting();
        }

        /// <summary>
        /// Probes every listed port and selects the first one whose reply to a detect command is
        /// the two bytes 99, 99. If no port answers that way, the current selection is left
        /// unchanged.
        /// </summary>
        private void Detect(object sender, RoutedEventArgs e)
        {
            get_port_name();
            foreach (object com_port in combo_port.Items)
            {
                using (SerialPort port = new SerialPort(com_port.ToString()))
                {
                    port.BaudRate = 115200;
                    port.DataBits = 8;
                    port.Parity = Parity.None;
                    port.StopBits = StopBits.One;
                    // A 5 ms timeout keeps silent ports from stalling the scan. The 20 ms sleep
                    // before reading gives the reply time to arrive.
                    port.ReadTimeout = 5;
                    try
                    {
                        port.Open();
                    }
                    catch (Exception)
                    {
                        // Ports that cannot be opened, for example because another program holds
                        // them, are skipped. Leaving the using block disposes the port.
                        continue;
                    }

                    byte[] data = new byte[5];
                    data[0] = (byte)arah.detect;
                    data[1] = 0;
                    data[2] = 0;
                    data[3] = 0;
                    data[4] = 0;

                    port.Write(data, 0, 5);
                    Thread.Sleep(20);
                    byte[] boleh = new byte[2];
                    try
                    {
                        // Read can return fewer than 2 bytes. A missing second byte stays 0 and
                        // fails the check below.
                        port.Read(boleh, 0, 2);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    if (boleh[0] == 99 && boleh[1] == 99)
                    {
                        combo_port.SelectedItem = com_port;
                        // Stops at the first match, so with two answering ports the earlier one in
                        // the list wins.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces setingan with the JSON content of the chosen file and shows it. Cancelling the
        /// dialog leaves everything unchanged.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = "Mutant"; // Default file name
            dialog.DefaultExt = ".mut"; // Default file extension
            dialog.Filter = "Mutant Setting (.mut)|*.mut"; // Filter files by extension
                                                           // Show open file dialog box
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                // Load document
                var isi_file = System.IO.File.ReadAllText(dialog.FileName);
                // A file saved by Save_Click holds 32 process slots, while a read from the panel
                // holds only JumlahProses. LoadSetingan only visits the first JumlahProses of
                // them.
                setingan = JsonSerializer.Deserialize<Setingan>(isi_file);
                LoadSetingan(setingan);

            }
        }

        /// <summary>
        /// The dialog is shown before the form is checked. Validation and the replacement of
        /// setingan happen even when the user cancels; only the file write depends on the dialog
        /// result.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = "Mutant"; // Default file name
            dialog.DefaultExt = ".mut"; // Default file extension
            dialog.Filter = "Mutant Setting (.mut)|*.mut"; // Filter files by extension

            // Show save file dialog box
            Nullable<bool> result = dialog.ShowDialog();

            var xdata = ToDataSetingan();
            if (xdata == null)
            {
                return;
            }
            setingan = xdata;
            // Serializes the whole object, including the Wi-Fi password, as plain JSON text.
            var saveString = JsonSerializer.Serialize(setingan);
            if (result == true)
            {
                // Save document
                string filename = dialog.FileName;
                System.IO.File.WriteAllText(filename, saveString);
            }
        }

        /// <summary>
        /// Builds one text record as key, '~', value and '\r'. For example, ("Site", "A") gives
        /// "Site~A\r".
        /// </summary>
        public string generate_setting(string kunci, string sdata)
        {
            string xdata = string.Empty;
            xdata += kunci;
            xdata += data_splitter;
            xdata += sdata;
            xdata += paket_splitter; ;
            return xdata;
        }

        /// <summary>
        /// Checks the form and builds a fresh Setingan from the controls, or shows a message and
        /// returns null at the first invalid field. Callers treat null as a reason to stop.
        /// </summary>
        public Setingan ToDataSetingan()
        {
            // Length counts characters, so the panel ID must be exactly 6, for example "PNL001".
            if (txtPanelId.Text.Length != 6)
            {
                MessageBox.Show("ID harus 6 karakter");
                return null;
            }
            int xlora_address;

            // The 0 to 128 range check also guarantees that byte.Parse below succeeds on the same
            // text.
            if (int.TryParse(txt_lora_address.Text, out xlora_address))
            {
                if (xlora_address < 0 || xlora_address > 128)
                {
                    MessageBox.Show("Alamat Lora harus antara 0-128");
                    return null;
                }
            }
            else
            {
                MessageBox.Show("Alamat Lora harus angka antara 0-128");
                return null;
            }

            int xlora_channel;

            if (int.TryParse(txt_lora_channel.Text, out xlora_channel))
            {
                if (xlora_channel < 0 || xlora_channel > 128)
                {
                    MessageBox.Show("Channel Lora harus antara 0-128");
                    return null;
                }
            }
            else
            {
                MessageBox.Show("Channel Lora harus angka antara 0-128");
                return null;
            }

            // This only checks that each threshold parses as an int. The range is not checked, so
            // a value such as 300 passes here and is narrowed to a byte when sent.
            foreach (TextBox ab in new TextBox[] { txt_ab1, txt_ab2, txt_ab3, txt_ab4, txt_ab5, txt_ab6, txt_ab7, txt_ab8, txt_ab9, txt_ab10, txt_ab11, txt_ab12, txt_ab13, txt_ab14, txt_ab15, txt_ab16 })
            {
                if (!int.TryParse(ab.Text, out _))
                {
                    MessageBox.Show("Ambang batas harus angka");
                    return null;
                }
            }

            // A local object that hides the setingan field. The field is only replaced by callers
            // that choose to keep the result.
            Setingan setingan = new Setingan();

            setingan.IdPanel = txtPanelId.Text;
            setingan.Site = txtSite.Text;
            setingan.KontakPerson = txtKontakPerson.Text;
            setingan.KontakTelp = txtKontakTelp.Text;
            setingan.IdSite = txtSiteId.Text;
            setingan.IdDistrik = txtDistrikId.Text;
            setingan.KodeAset = txtNoAsset.Text;
            setingan.KodeAkuntansi = txtKodeAkuntansi.Text;
            setingan.SSID = txtWifi.Text;
            setingan.PasswordWifi = txtPasswordWifi.Password;
            // The three MQTT fields are fixed strings here, not values read from the form.
            setingan.BrokerMQTT = "a";
            setingan.UserMQTT = "b";
            setingan.PasswordMQTT = "c";

            // Combo index 1 means enabled. Any other index, including -1 for no selection, means
            // disabled.
            if (cmb_iot.SelectedIndex == 1)
            {
                setingan.AktifkanIOT = true;
            }
            else
            {
                setingan.AktifkanIOT = false;
            }

            // A combo box with nothing selected gives -1, which the cast turns into 255.
            setingan.ExtendedDisplay = (byte)cmb_extended_display.SelectedIndex;
            setingan.LoraAddress = byte.Parse(txt_lora_address.Text);
            setingan.LoraChannel = byte.Parse(txt_lora_channel.Text);


            setingan.NamaZona = new string[16];
            setingan.NamaZona[0] = tz1.Text;
            setingan.NamaZona[1] = tz2.Text;
            setingan.NamaZona[2] = tz3.Text;
            setingan.NamaZona[3] = tz4.Text;
            setingan.NamaZona[4] = tz5.Text;
            setingan.NamaZona[5] = tz6.Text;
            setingan.NamaZona[6] = tz7.Text;
            setingan.NamaZona[7] = tz8.Text;
            setingan.NamaZona[8] = tz9.Text;
            setingan.NamaZona[9] = tz10.Text;
            setingan.NamaZona[10] = tz11.Text;
            setingan.NamaZona[11] = tz12.Text;
            setingan.NamaZona[12] = tz13.Text;
            setingan.NamaZona[13] = tz14.Text;
            setingan.NamaZona[14] = tz15.Text;
            setingan.NamaZona[15] = tz16.Text;

            setingan.NamaSupervisory = new string[16];
            setingan.NamaSupervisory[0] = ts1.Text;
            setingan.NamaSupervisory[1] = ts2.Text;
            setingan.NamaSupervisory[2] = ts3.Text;
            setingan.NamaSupervisory[3] = ts4.Text;
            setingan.NamaSupervisory[4] = ts5.Text;
            setingan.NamaSupervisory[5] = ts6.Text;
            setingan.NamaSupervisory[6] = ts7.Text;
            setingan.NamaSupervisory[7] = ts8.Text;
            setingan.NamaSupervisory[8] = ts9.Text;
            setingan.NamaSupervisory[9] = ts10.Text;
            setingan.NamaSupervisory[10] = ts11.Text;
            setingan.NamaSupervisory[11] = ts12.Text;
            setingan.NamaSupervisory[12] = ts13.Text;
            setingan.NamaSupervisory[13] = ts14.Text;
            setingan.NamaSupervisory[14] = ts15.Text;
            setingan.NamaSupervisory[15] = ts16.Text;

            setingan.Aktuator = new string[32];
            setingan.Aktuator[0] = to1.Text;
            setingan.Aktuator[1] = to2.Text;
            setingan.Aktuator[2] = to3.Text;
            setingan.Aktuator[3] = to4.Text;
            setingan.Aktuator[4] = to5.Text;
            setingan.Aktuator[5] = to6.Text;
            setingan.Aktuator[6] = to7.Text;
            setingan.Aktuator[7] = to8.Text;
            setingan.Aktuator[8] = to9.Text;
            setingan.Aktuator[9] = to10.Text;
            setingan.Aktuator[10] = to11.Text;
            setingan.Aktuator[11] = to12.Text;
            setingan.Aktuator[12] = to13.Text;
            setingan.Aktuator[13] = to14.Text;
            setingan.Aktuator[14] = to15.Text;
            setingan.Aktuator[15] = to16.Text;
            setingan.Aktuator[16] = to17.Text;
            setingan.Aktuator[17] = to18.Text;
            setingan.Aktuator[18] = to19.Text;
            setingan.Aktuator[19] = to20.Text;
            setingan.Aktuator[20] = to21.Text;
            setingan.Aktuator[21] = to22.Text;
            setingan.Aktuator[22] = to23.Text;
            setingan.Aktuator[23] = to24.Text;
            setingan.Aktuator[24] = to25.Text;
            setingan.Aktuator[25] = to26.Text;
            setingan.Aktuator[26] = to27.Text;
            setingan.Aktuator[27] = to28.Text;
            setingan.Aktuator[28] = to29.Text;
            setingan.Aktuator[29] = to30.Text;
            setingan.Aktuator[30] = to31.Text;
            setingan.Aktuator[31] = to32.Text;

            setingan.JenisInput = new int[16];
            setingan.JenisInput[0] = cmb_input1.SelectedIndex;
            setingan.JenisInput[1] = cmb_input2.SelectedIndex;
            setingan.JenisInput[2] = cmb_input3.SelectedIndex;
            setingan.JenisInput[3] = cmb_input4.SelectedIndex;
            setingan.JenisInput[4] = cmb_input5.SelectedIndex;
            setingan.JenisInput[5] = cmb_input6.SelectedIndex;
            setingan.JenisInput[6] = cmb_input7.SelectedIndex;
            setingan.JenisInput[7] = cmb_input8.SelectedIndex;
            setingan.JenisInput[8] = cmb_input9.SelectedIndex;
            setingan.JenisInput[9] = cmb_input10.SelectedIndex;
            setingan.JenisInput[10] = cmb_input11.SelectedIndex;
            setingan.JenisInput[11] = cmb_input12.SelectedIndex;
            setingan.JenisInput[12] = cmb_input13.SelectedIndex;
            setingan.JenisInput[13] = cmb_input14.SelectedIndex;
            setingan.JenisInput[14] = cmb_input15.SelectedIndex;
            setingan.JenisInput[15] = cmb_input16.SelectedIndex;

            setingan.AmbangBatas = new int[16];
            setingan.AmbangBatas[0] = Int32.Parse(txt_ab1.Text);
            setingan.AmbangBatas[1] = Int32.Parse(txt_ab2.Text);
            setingan.AmbangBatas[2] = Int32.Parse(txt_ab3.Text);
            setingan.AmbangBatas[3] = Int32.Parse(txt_ab4.Text);
            setingan.AmbangBatas[4] = Int32.Parse(txt_ab5.Text);
            setingan.AmbangBatas[5] = Int32.Parse(txt_ab6.Text);
            setingan.AmbangBatas[6] = Int32.Parse(txt_ab7.Text);
            setingan.AmbangBatas[7] = Int32.Parse(txt_ab8.Text);
            setingan.AmbangBatas[8] = Int32.Parse(txt_ab9.Text);
            setingan.AmbangBatas[9] = Int32.Parse(txt_ab10.Text);
            setingan.AmbangBatas[10] = Int32.Parse(txt_ab11.Text);
            setingan.AmbangBatas[11] = Int32.Parse(txt_ab12.Text);
            setingan.AmbangBatas[12] = Int32.Parse(txt_ab13.Text);
            setingan.AmbangBatas[13] = Int32.Parse(txt_ab14.Text);
            setingan.AmbangBatas[14] = Int32.Parse(txt_ab15.Text);
            setingan.AmbangBatas[15] = Int32.Parse(txt_ab16.Text);

            // Taken from the list at call time. The add button keeps it at 16 or fewer.
            setingan.JumlahProses = list_proses.Items.Count;
            // Always 32 slots, matching the 32 slots Kirim writes. Slots past the list count are
            // left as new SettingProses objects with only apakah_digunakan set to false.
            setingan.Proses = new SettingProses[32];
            for (int i = 0; i < 32; i++)
            {
                setingan.Proses[i] = new SettingProses();
            }

            for (int i = 0; i < 32; i++)
            {
                SettingProses set_xproses = setingan.Proses[i];

                if (i < list_proses.Items.Count)
                {
                    set_xproses.apakah_digunakan = true;

                    // Each list entry is expected to be a Proses. Its 16 input and 32 output flags
                    // are copied into new arrays, so later edits in the list do not change this
                    // object.
                    var xproses = list_proses.Items[i] as Proses;

                    set_xproses.Input = new bool[16];
                    set_xproses.Output = new bool[32];

                    for (int j = 0; j < 16; j++)
                    {
                        set_xproses.Input[j] = xproses.nilai_input[j];
                    }

                    set_xproses.RelasiInput = xproses.get_relasi();
                    set_xproses.DetectorOrSupervisory = xproses.get_detector_or_supervisory();

                    for (int j = 0; j < 32; j++)
                    {
                        set_xproses.Output[j] = xproses.nilai_output[j];
                    }

                    set_xproses.DelayRilis = xproses.get_delay();
                }
                else
                {
                    set_xproses.apakah_digunakan = false;
                }
            }

            return setingan;

        }

        /// <summary>
        /// Copies a Setingan into the controls. It needs at least 16 zone names, 16 supervisory
        /// names, 32 actuator names, 16 input types and 16 thresholds, and at least JumlahProses
        /// entries in Proses, or indexing fails.
        /// </summary>
        public void LoadSetingan(Setingan ax)
        {

            txtPanelId.Text = ax.IdPanel;
            txtSite.Text = ax.Site;
            txtKontakPerson.Text = ax.KontakPerson;
            txtKontakTelp.Text = ax.KontakTelp;
            txtSiteId.Text = ax.IdSite;
            txtDistrikId.Text = ax.IdDistrik;
            txtNoAsset.Text = ax.KodeAset;
            txtKodeAkuntansi.Text = ax.KodeAkuntansi;
            txtWifi.Text = ax.SSID;
            txtPasswordWifi.Password = ax.PasswordWifi;
            // ExtendedDisplay is a byte, so 255 here is out of range for the combo box's index.
            cmb_extended_display.SelectedIndex = ax.ExtendedDisplay;
            txt_lora_address.Text = ax.LoraAddress.ToString();
            txt_lora_channel.Text = ax.LoraChannel.ToString();

            // Mirrors ToDataSetingan: true maps to index 1 and false to index 0.
            if (ax.AktifkanIOT)
            {
                cmb_iot.SelectedIndex = 1;
            }
            else
            {
                cmb_iot.SelectedIndex = 0;
            }

            tz1.Text = ax.NamaZona[0];
            tz2.Text = ax.NamaZona[1];
            tz3.Text = ax.NamaZona[2];
            tz4.Text = ax.NamaZona[3];
            tz5.Text = ax.NamaZona[4];
            tz6.Text = ax.NamaZona[5];
            tz7.Text = ax.NamaZona[6];
            tz8.Text = ax.NamaZona[7];
            tz9.Text = ax.NamaZona[8];
            tz10.Text = ax.NamaZona[9];
            tz11.Text = ax.NamaZona[10];
            tz12.Text = ax.NamaZona[11];
            tz13.Text = ax.NamaZona[12];
            tz14.Text = ax.NamaZona[13];
            tz15.Text = ax.NamaZona[14];
            tz16.Text = ax.NamaZona[15];

            ts1.Text = ax.NamaSupervisory[0];
            ts2.Text = ax.NamaSupervisory[1];
            ts3.Text = ax.NamaSupervisory[2];
            ts4.Text = ax.NamaSupervisory[3];
            ts5.Text = ax.NamaSupervisory[4];
            ts6.Text = ax.NamaSupervisory[5];
            ts7.Text = ax.NamaSupervisory[6];
            ts8.Text = ax.NamaSupervisory[7];
            ts9.Text = ax.NamaSupervisory[8];
            ts10.Text = ax.NamaSupervisory[9];
            ts11.Text = ax.NamaSupervisory[10];
            ts12.Text = ax.NamaSupervisory[11];
            ts13.Text = ax.NamaSupervisory[12];
            ts14.Text = ax.NamaSupervisory[13];
            ts15.Text = ax.NamaSupervisory[14];
            ts16.Text = ax.NamaSupervisory[15];


            to1.Text = ax.Aktuator[0];
            to2.Text = ax.Aktuator[1];
            to3.Text = ax.Aktuator[2];
            to4.Text = ax.Aktuator[3];
            to5.Text = ax.Aktuator[4];
            to6.Text = ax.Aktuator[5];
            to7.Text = ax.Aktuator[6];
            to8.Text = ax.Aktuator[7];
            to9.Text = ax.Aktuator[8];
            to10.Text = ax.Aktuator[9];
            to11.Text = ax.Aktuator[10];
            to12.Text = ax.Aktuator[11];
            to13.Text = ax.Aktuator[12];
            to14.Text = ax.Aktuator[13];
            to15.Text = ax.Aktuator[14];
            to16.Text = ax.Aktuator[15];
            to17.Text = ax.Aktuator[16];
            to18.Text = ax.Aktuator[17];
            to19.Text = ax.Aktuator[18];
            to20.Text = ax.Aktuator[19];
            to21.Text = ax.Aktuator[20];
            to22.Text = ax.Aktuator[21];
            to23.Text = ax.Aktuator[22];
            to24.Text = ax.Aktuator[23];
            to25.Text = ax.Aktuator[24];
            to26.Text = ax.Aktuator[25];
            to27.Text = ax.Aktuator[26];
            to28.Text = ax.Aktuator[27];
            to29.Text = ax.Aktuator[28];
            to30.Text = ax.Aktuator[29];
            to31.Text = ax.Aktuator[30];
            to32.Text = ax.Aktuator[31];

            cmb_input1.SelectedIndex = ax.JenisInput[0];
            cmb_input2.SelectedIndex = ax.JenisInput[1];
            cmb_input3.SelectedIndex = ax.JenisInput[2];
            cmb_input4.SelectedIndex = ax.JenisInput[3];
            cmb_input5.SelectedIndex = ax.JenisInput[4];
            cmb_input6.SelectedIndex = ax.JenisInput[5];
            cmb_input7.SelectedIndex = ax.JenisInput[6];
            cmb_input8.SelectedIndex = ax.JenisInput[7];
            cmb_input9.SelectedIndex = ax.JenisInput[8];
            cmb_input10.SelectedIndex = ax.JenisInput[9];
            cmb_input11.SelectedIndex = ax.JenisInput[10];
            cmb_input12.SelectedIndex = ax.JenisInput[11];
            cmb_input13.SelectedIndex = ax.JenisInput[12];
            cmb_input14.SelectedIndex = ax.JenisInput[13];
            cmb_input15.SelectedIndex = ax.JenisInput[14];
            cmb_input16.SelectedIndex = ax.JenisInput[15];

            txt_ab1.Text = ax.AmbangBatas[0].ToString();
            txt_ab2.Text = ax.AmbangBatas[1].ToString();
            txt_ab3.Text = ax.AmbangBatas[2].ToString();
            txt_ab4.Text = ax.AmbangBatas[3].ToString();
            txt_ab5.Text = ax.AmbangBatas[4].ToString();
            txt_ab6.Text = ax.AmbangBatas[5].ToString();
            txt_ab7.Text = ax.AmbangBatas[6].ToString();
            txt_ab8.Text = ax.AmbangBatas[7].ToString();
            txt_ab9.Text = ax.AmbangBatas[8].ToString();
            txt_ab10.Text = ax.AmbangBatas[9].ToString();
            txt_ab11.Text = ax.AmbangBatas[10].ToString();
            txt_ab12.Text = ax.AmbangBatas[11].ToString();
            txt_ab13.Text = ax.AmbangBatas[12].ToString();
            txt_ab14.Text = ax.AmbangBatas[13].ToString();
            txt_ab15.Text = ax.AmbangBatas[14].ToString();
            txt_ab16.Text = ax.AmbangBatas[15].ToString();

            // The process list is rebuilt from scratch. Only the first JumlahProses slots become
            // entries, whatever their apakah_digunakan flag says.
            list_proses.Items.Clear();
            for (int i = 0; i < ax.JumlahProses; i++)
            {
                Proses xproses = new Proses();

                SettingProses set_xproses = ax.Proses[i];

                xproses.set_delay(set_xproses.DelayRilis);
                for (int j = 0; j < 16; j++)
                {
                    xproses.set_nilai_input(j, set_xproses.Input[j]);
                }
                xproses.set_relasi(set_xproses.RelasiInput);
                xproses.set_detector_or_supervisory(set_xproses.DetectorOrSupervisory);
                for (int j = 0; j < 32; j++)
                {
                    xproses.set_nilai_output(j, set_xproses.Output[j]);
                }

                list_proses.Items.Add(xproses);
            }
            // Numbers the rebuilt entries 1, 2, 3 and so on in list order.
            urutkan_item();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Adds an empty process, up to 16, and renumbers the list so the new entry gets the next
        /// number.
        /// </summary>
        private void btn_tambah_proses_Click(object sender, RoutedEventArgs e)
        {
            if (list_proses.Items.Count >= 16)
            {
                MessageBox.Show("Max 16 Proses");
                return;
            }
            list_proses.Items.Add(new Proses());
            urutkan_item();
        }
        /// <summary>
        /// Gives each list entry its 1-based position. For example, after removing the second of
        /// three entries, the remaining two become 1 and 2.
        /// </summary>
        public void urutkan_item()
        {
            byte counter = 0;
            foreach (var item in list_proses.Items)
            {
                counter += 1;
                (item as Proses).set_urutan(counter);
            }
        }

        /// <summary>
        /// Renumbering runs even when nothing was selected, which leaves the numbers as they were.
        /// </summary>
        private void btn_hapus_proses_Click(object sender, RoutedEventArgs e)
        {
            if (list_proses.SelectedItem != null)
            {
                list_proses.Items.Remove(list_proses.SelectedItem);
            }
            urutkan_item();
        }

        /// <summary>
        /// Shows the LoRa settings only when the Wireless option (index 2) is chosen. stack_lora
        /// can still be null if the event fires while the window is being built, so both null
        /// checks are needed, and any exception from the update is swallowed.
        /// </summary>
        private void cmb_extended_display_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo_item = sender as ComboBox;
            try
            {
                if(combo_item != null && stack_lora != null)
                {
                    if (combo_item.SelectedIndex == (byte)ExtendedDashboardSeting.Wireless)
                    {
                        stack_lora.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        stack_lora.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Values match the combo box indexes: 0 none, 1 cable, 2 wireless.
        /// </summary>
        private enum ExtendedDashboardSeting
        {
            Tanpa = 0,
            Kabel = 1,
            Wireless = 2
        }
    }
}
