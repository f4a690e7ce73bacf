/*
 * Plain mutable data classes with auto-properties and no logic. Setingan gathers string, numeric
 * and array settings and nests an array of SettingProses. Kejadian pairs a DateTime with a text
 * entry. Any checks on these values fall to the code that fills or reads them.
 */
using System;

namespace Mutant
{
    public class Setingan
    {
        public string IdPanel { get; set; }
        public string Site { get; set; }
        public string KontakPerson { get; set; }
        public string KontakTelp { get; set; }
        public string IdSite { get; set; }
        public string IdDistrik { get; set; }
        public string KodeAset { get; set; }
        public string KodeAkuntansi{ get; set; }
        /// <summary>
        /// Nothing here ties the lengths of these arrays to one another, so code that indexes them
        /// together must check each length.
        /// </summary>
        public string[] NamaZona { get; set; }
        public int[] JenisInput { get; set; }
        public int[] AmbangBatas { get; set; }
        public string[] Aktuator { get; set; }
        public string[] NamaSupervisory { get; set; }
        public SettingProses[] Proses { get; set; }
        /// <summary>
        /// Kept apart from Proses; the class does not keep it equal to Proses.Length.
        /// </summary>
        public int JumlahProses { get; set; }

        public bool AktifkanIOT { get; set; }
        public string SSID { get; set; }
        public string PasswordWifi { get; set; }
        public string BrokerMQTT { get; set; }
        public string UserMQTT { get; set; }
        public string PasswordMQTT { get; set; }
        /// <summary>
        /// These three are bytes, so each holds only 0 to 255.
        /// </summary>
        public byte ExtendedDisplay { get; set; }
        public byte LoraAddress { get; set; }
        public byte LoraChannel { get; set; }
    }

    public class SettingProses
    {
        public bool apakah_digunakan { get; set; }
        public bool DetectorOrSupervisory { get; set; }
        public bool RelasiInput { get; set; }
        /// <summary>
        /// Both arrays start as null, and nothing here fixes their lengths.
        /// </summary>
        public bool[] Input { get; set; }
        public bool[] Output { get; set; }
        public int DelayRilis { get; set; }
    }

    public class Kejadian
    {
        /// <summary>
        /// This stays DateTime.MinValue until it is set.
        /// </summary>
        public DateTime waktu { get; set; }
        public string kejadian { get; set; }
    }
}
