/*
 * Wraps a SerialPort for text and binary exchange, with a simulation mode in which the EmpfangSim
 * string stands for waiting input and writes are skipped. Callers set Params and Options, call
 * Open, then use Send or SendBinary and one of the Read methods. Received text builds up in
 * Empfang and raw bytes in EmpfangBytes until Clear resets them or GetSubLine consumes lines. The
 * higher read methods loop over Read or ReadLine with a zero timeout and end their wait through
 * the shared DevTimer they start themselves. Errors the class detects are returned as ComPortError
 * codes, stored in LastErrorCode and LastErrorMessage, and reported through OnLogge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.IO.Ports;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;

namespace ZalnoTo.ComPort
{
    //=== SerPort ===================================================
    public enum ComPortError
    {
        NoError,
        TimeoutError,
        HardwareError,
        ReadError,
        NotOpenError
    }

    public delegate void LogEvent(object sender, string eventMessage);

    public class SerPort
    {
        /// <summary>
        /// Tag passed to DevTimer.StarteTimer and written into the binary read log lines.
        /// </summary>
        private string Kennung="SER";
        private SerialPort FSerialPort = new SerialPort();
        private PortParams FParams = new PortParams();
        /// <summary>
        /// Each instance gets its own timer by default; if DevTimer is set to null, the timer
        /// helpers do nothing and a timed read waits until data arrives.
        /// </summary>
        private DeviceTimer.Device_Timer _DevTimer = new DeviceTimer.Device_Timer();

        public Options Options = new Options();
        /// <summary>
        /// Text read and not yet consumed: LeseZeichen appends to it, GetSubLine removes lines from
        /// its front, and Read_EZ and Read_ANE test its contents.
        /// </summary>
        public string Empfang = "";

        /// <summary>
        /// In simulation, ZeichenDa counts this text as waiting input and LeseZeichen moves it into
        /// Empfang.
        /// </summary>
        public string EmpfangSim = "";

        public const char SOH = '\x01';
        public const char STX = '\x02';
        public const char ETX = '\x03';
        public const char EOT = '\x04';
        public const char ENQ = '\x05';
        public const char ACK = '\x06';
        public const char XON = '\x11';
        public const char XOF = '\x13';
        public const char NAK = '\x15';
        public const char ESC = '\x1B'; // StartZZ
        /// <summary>
        /// WR ('\r') and ZV ('\n') are the line ends that ReadLine and GetSubLine split on.
        /// </summary>
        public const char WR = '\r';
        public const char ZV = '\n';
        public const string WRZV = "\r\n";
        public const string ZVWR = "\n\r";

        public const byte bSTX = 2;
        public const byte bETX = 3;
        /// <summary>
        /// In simulation this reports IsOpenSim, which Open sets and Close clears, instead of the
        /// hardware state.
        /// </summary>
        public bool IsOpen
        {
           get
           {
              if (FSimulation)
                 return IsOpenSim;
              return FSerialPort.IsOpen;
           }
        }
        public PortParams Params
        {
            get { return FParams; }
            // Reopens a port that was open so the new settings apply at once, because Open copies
            // FParams into the SerialPort; changing fields of the current object directly only
            // applies at the next Open. Open's result is not passed on, so a failed reopen shows
            // only in IsOpen and LastErrorCode.
            set 
            {
                bool geoeffnet = IsOpen;
                if (geoeffnet)
                    Close();
                FParams = value;
                if (geoeffnet)
                    Open();
            }
        }

        public ComPortError LastErrorCode { get; private set; }
        public string LastErrorMessage { get; private set; }
        
        private bool FSimulation;
        private bool IsOpenSim;

        #region Properties
        public bool Simulation
        {
           get { return FSimulation; }
           // Only the hardware port is closed here, without logging; IsOpenSim is left as it is.
           set 
           {
              if (FSerialPort.IsOpen) FSerialPort.Close();
              FSimulation=value;
           }

        }
        public DeviceTimer.Device_Timer DevTimer { get { return _DevTimer; } set { _DevTimer = value; } }
        #endregion

        #region Logging
        private event LogEvent FOnLogEvent;
        public event LogEvent OnLogge
        {
            add { FOnLogEvent += value; }
            remove { FOnLogEvent -= value; }
        }
        
        // Logging: 
        private void Logge(string eventMessage)
        {
            // Raising the event is skipped when nobody subscribes.
            if (FOnLogEvent != null)
               FOnLogEvent(this,eventMessage);
        }
        public void LoggeP(string format, params object[] args)
        // z.B. LoggeP("Werte {0}.{1}","Hallo",4711);
        { string s="";
            // String.Format throws when the placeholders don't fit args; the catch logs the raw
            // format with a marker instead, so a bad format does not raise to the caller.
            try
            {  s=String.Format(format,args);
            }
            catch
            {   s="*** invalid format: "+format;
            }
            Logge(s);
        }
        private void LoggeR(string data)
        {
            string s=KonvertSZ(data,Options.LoggeHex);
            // "<<<" marks received data and ">>>" sent data, each after the port name.
            Logge(String.Format("{0} <<<: {1}", FParams.PortName, s));
        }
        private void LoggeS(string data)
        {
            string s=KonvertSZ(data,Options.LoggeHex);
            Logge(String.Format("{0} >>>: {1}", FParams.PortName, s));
        }

        /// <summary>
        /// Shows characters below space as &lt;XX&gt; hex and keeps the others, or hexes every
        /// character when all is true; e.g. "OK\r\n" gives "OK&lt;0D&gt;&lt;0A&gt;", or
        /// "&lt;4F&gt;&lt;4B&gt;&lt;0D&gt;&lt;0A&gt;" with all.
        /// </summary>
        private string KonvertSZ(string data,bool all)
        {
            int i;
            char c;
            string s="";
            for (i=0;i<data.Length;i++)
            {   c=data[i];
                if (c<' ' || all)
                    s+=Hex(c);
                else
                    s=s+c;
            }
            return s;
        }
        private string Hex(char c)
        {   byte b=(byte)c;
            string s=String.Format("<{0:X2}>",b);
            return s;
        }
        #endregion Logging

        #region Hilfsfunktionen
        /// <summary>
        /// Cuts the first line, with its line end, off Empfang. After the leading CR and LF are
        /// trimmed, the text runs to the first CR or LF, and a CR directly followed by LF counts as
        /// one end. E.g. "\r\nAB\r\nCD" returns "AB\r\n" and leaves "CD". With no line end after
        /// the text, i is -1, so it returns "" and leaves Empfang with only its front trimmed.
        /// </summary>
        private string GetSubLine()
        { string s="";
          char[] tr={WR,ZV};
          Empfang=Empfang.TrimStart(tr);
          int len=Empfang.Length;
          if (len>0)
          {   int i=Empfang.IndexOfAny(tr);
              if (i>0)
              {   int j=i;
                  if (Empfang[i]==WR && i+1<len && Empfang[i+1]==ZV) j++;
                  s=Empfang.Substring(0,j+1);
                  Empfang=Empfang.Substring(j+1);
                  // Trims the next line's leading ends as well, so the following call starts at
                  // text.
                  Empfang=Empfang.TrimStart(tr);
              }
          }
            return s;
        }
        private void StarteTimer(int timeout)
        {
            // A timeout of zero or less starts nothing; the inner calls pass 0, so only the outer
            // method's timer runs.
            if (timeout>0 && DevTimer!=null)
                DevTimer.StarteTimer(timeout,Kennung);
        }
        private void StoppeTimer()
        {
            if (DevTimer!=null)
                DevTimer.BeendeTimer();
        }
        private bool TimerOccured()
        {
            return DevTimer!=null && DevTimer.TimeoutOccured();
        }
        #endregion Hilfsfunktionen

        #region Methoden port
        /// <summary>
        /// Resets the driver input and all receive buffers; the catch ignores a failing
        /// DiscardInBuffer, for example on a closed port, so the buffers here are still cleared.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (!FSimulation) FSerialPort.DiscardInBuffer();
            }
            catch { }
            EmpfangSim = "";
            Empfang = "";
            EmpfangBytes = null;
        }
        public void Close()
        {
            // Does nothing when the port is not open, so a second call logs nothing; Open calls
            // this first to release a previous port.
            if (this.IsOpen)
            {
                if (!FSimulation)
                    FSerialPort.Close();
                IsOpenSim = false;
                Logge(String.Format("{0} closed", FSerialPort.PortName));
            }
        }
        public ComPortError Open()
        {
            Close();
            try
            {
                // The settings are copied on every open, also in simulation where no port is
                // actually opened.
                FSerialPort.PortName = FParams.PortName;
                FSerialPort.BaudRate = FParams.BaudRate;
                FSerialPort.Parity = FParams.Parity;
                FSerialPort.DataBits = FParams.DataBits;
                FSerialPort.StopBits = FParams.StopBits;
                FSerialPort.Handshake = FParams.Handshake;
                // The short 50 ms timeouts keep a single SerialPort.Read from blocking long;
                // LeseZeichen and ReadBytes treat its TimeoutException as nothing received.
                FSerialPort.ReadTimeout = 50;
                FSerialPort.WriteTimeout = 50;
                if (FSimulation)
                    IsOpenSim = true;
                else
                    FSerialPort.Open();
            }
            catch (System.IO.IOException)
            {
                return SetError(ComPortError.HardwareError, String.Format("{0} does not exist", FParams.PortName));
            }
            catch (UnauthorizedAccessException)
            {
                return SetError(ComPortError.HardwareError, String.Format("{0} already in use", FParams.PortName));
            }
            catch (Exception ex)
            {
                return SetError(ComPortError.HardwareError, String.Format("{0}", ex.Message));
            }

            if (!FSimulation)
            {
                if (FSerialPort.IsOpen)
                {
                    // E.g. COM1 at 9600 baud with 8 data bits, Parity.None, StopBits.One and no
                    // handshake logs "COM1 opened: 9600 bps, 8N1, no handshake".
                    string par = FSerialPort.Parity.ToString().Substring(0, 1);
                    string handshake = FSerialPort.Handshake.ToString();
                    if (FSerialPort.Handshake == Handshake.None)
                        handshake = "no handshake";
                    Logge(String.Format("{0} opened: {1} bps, {2}{3}{4}, {5}", FSerialPort.PortName, FSerialPort.BaudRate,
                                       FSerialPort.DataBits, par, (int)FSerialPort.StopBits, handshake));
                }
                else
                    return SetError(ComPortError.HardwareError, String.Format("{0} already in use", FParams.PortName));
            }
            return ComPortError.NoError;
        }
        /// <summary>
        /// Reads what is already waiting and returns at once. Otherwise it polls every 50 ms until
        /// one chunk arrives or DevTimer reports a timeout. With timeout 0 it starts no timer, so
        /// the wait ends only on data or on a timer the caller started.
        /// </summary>
        public ComPortError Read(int timeout, bool logge)
        {
            bool vorhanden = ZeichenDa();
            if (vorhanden)
            {
               LeseZeichen(logge);
               return ComPortError.NoError;
            }
            else
            {
                if (timeout > 0)
                    StarteTimer(timeout);
                while (true)
                {
                    if (TimerOccured())
                        return SetError(ComPortError.TimeoutError, String.Format("Timeout while waiting for answer from commport {0}", FParams.PortName));
                    vorhanden = ZeichenDa();
                    if (vorhanden)
                        LeseZeichen(logge);
                    else
                    {
                        Thread.Sleep(50);
                        // Processes pending window messages so a calling UI thread keeps
                        // responding while it waits.
                        Application.DoEvents();
                    }
                    if (vorhanden)
                        break;
                }
            }
            if (timeout > 0)
                StoppeTimer();
            return ComPortError.NoError;
        }
        /// <summary>
        /// Reads chunks until EZ appears anywhere in Empfang, including text left over from earlier
        /// calls; the inner reads log nothing, so the whole Empfang is logged once at the end.
        /// </summary>
        public ComPortError Read_EZ(char EZ, int timeout)
        {
            ComPortError err = ComPortError.NoError;
            bool vorhanden = false;
            if (timeout > 0)
                StarteTimer(timeout);
            while (true)
            {
                err = Read(0, false);
                if (err == ComPortError.NoError)
                    vorhanden = Empfang.Contains(EZ);
                if (err != ComPortError.NoError || vorhanden)
                    break;
            }
            if (err == ComPortError.NoError)
                LoggeR(Empfang);
            if (timeout > 0)
                StoppeTimer();
            return err;
        }
        /// <summary>
        /// Ends once Empfang ends in ACK or NAK, or has ETX as its second-to-last character; e.g.
        /// STX "DATA" ETX plus one more character ends it. The length check means a lone ACK of one
        /// character does not end the loop.
        /// </summary>
        public ComPortError Read_ANE(int timeout)
        {
            ComPortError err = ComPortError.NoError;
            bool vorhanden = false;
            if (timeout > 0)
                StarteTimer(timeout);
            while (true)
            {
                err = Read(0, false);
                if (err == ComPortError.NoError)
                {
                    int len = Empfang.Length;
                    if (len >= 2)
                        vorhanden = (Empfang[len - 1] == ACK || Empfang[len - 1] == NAK ||
                                    Empfang[len - 2] == ETX);
                }
                if (err != ComPortError.NoError || vorhanden)
                    break;
            }
            if (err == ComPortError.NoError)
                LoggeR(Empfang);
            if (timeout > 0)
                StoppeTimer();
            return err;
        }
        /// <summary>
        /// Returns one line from Empfang and reads only while no CR or LF is buffered. A buffer
        /// that holds only line ends, such as the LF left after a CR, yields an empty Line and the
        /// loop reads on. If an error comes before any line, Line keeps the caller's value.
        /// </summary>
        public ComPortError ReadLine(ref string Line, bool trim, int timeout)
        // Read until CRLF gefunden, dann Line
        {
            ComPortError err = ComPortError.NoError;
            bool vorhanden = false;
            char[] tr = { WR, ZV };
            if (timeout > 0)
                StarteTimer(timeout);
            while (true)
            {
                vorhanden = Empfang.Contains(WR) || Empfang.Contains(ZV);
                if (!vorhanden)
                {
                    err = Read(0, false);
                    if (err == ComPortError.NoError)
                        vorhanden = Empfang.Contains(WR) || Empfang.Contains(ZV);
                }
                if (vorhanden)
                {
                    Line = GetSubLine();            // wegen TrimStart
                    vorhanden = Line.Length > 0;    // nur Zeilenende (LF eines CRLF) - weiterlesen
                }
                if (err != ComPortError.NoError || vorhanden)
                    break;
            }
            if (err == ComPortError.NoError)
            {
                LoggeR(Line);
                // The trim comes after logging, so the log still shows the line ends.
                if (trim) Line = Line.Trim(tr);
            }
            if (timeout > 0)
                StoppeTimer();
            return err;
        }
        /// <summary>
        /// Clears Lines, then adds trimmed lines until one contains Ende; that last line is
        /// included. On error the lines read so far stay in Lines.
        /// </summary>
        public ComPortError Read_Lines(string Ende, int timeout, ref StringCollection Lines)
        // read ASCII Lines - EOF when line.Contains(Endekennung)
        {
            ComPortError err = ComPortError.NoError;
            bool vorhanden = false;
            string Line = "";
            Lines.Clear();
            if (timeout > 0)
                StarteTimer(timeout);
            while (true)
            {
                err = ReadLine(ref Line, true, 0);
                if (err == ComPortError.NoError)
                {
                    Lines.Add(Line);
                    vorhanden = Line.Contains(Ende);
                }
                if (err != ComPortError.NoError || vorhanden)
                    break;
            }
            if (timeout > 0)
                StoppeTimer();
            return err;
        }
        /// <summary>
        /// Raw received bytes; LeseZeichen adds to it alongside Empfang, and ReadBytes fills it
        /// alone. It is null after Clear until the next read.
        /// </summary>
        public byte[] EmpfangBytes;
        
        /// <summary>
        /// soll gives the expected length. In simulation its contents are copied as the received
        /// bytes. On hardware, reading stops once EmpfangBytes holds at least soll.Length bytes,
        /// counting bytes already there before the call, so it can hold more.
        /// </summary>
        public ComPortError ReadBinary(byte[] soll, int Timeout)
        { string s;
            ComPortError err = ComPortError.NoError;

            if (FSimulation)
            { EmpfangBytes=new byte[soll.Length];
                soll.CopyTo(EmpfangBytes,0);
                s=HexString(EmpfangBytes);
                LoggeP("<<< {0} {1} simulated read: {2}",Kennung,Params.PortName, s);
            }
            else
            { err=ReadBinaryCount(soll.Length,Timeout);
                if (err==ComPortError.NoError)
                { s=HexString(EmpfangBytes);
                    LoggeP("<<< {0} {1} read: {2}",Kennung,Params.PortName, s);
                }
            }
            return err;
        }
        public ComPortError Send(string data)
        {
            if (IsOpen)
            {
                string sufx = "";
                // Send reads Options on every call, so a change applies to the next send.
                switch (Options.AppendToSend)
                {
                    case Options.AppendType.AppendCR: sufx = ("" + WR); break;
                    case Options.AppendType.AppendLF: sufx = ("" + ZV); break;
                    case Options.AppendType.AppendCRLF: sufx = WRZV; break;
                    case Options.AppendType.AppendLFCR: sufx = ZVWR; break;
                    case Options.AppendType.AppendETX: sufx = (""+ETX); break;
                }
                string prfx = "";
                if (Options.PrefixToSend == Options.PrefixType.PrefixSTX) prfx = ("" + STX);
                
                // E.g. PrefixSTX with AppendETX sends STX + data + ETX. In simulation the text is
                // still logged but not written.
                string data2 = prfx + data + sufx;
                // Empty only when data and both affixes are empty; then nothing is sent and
                // NoError is returned.
                if (data2 != "")
                {
                    try
                    {   LoggeS(data2);
                        if (!FSimulation) FSerialPort.Write(data2);
                    }
                    catch (Exception ex)
                    {
                        return SetError(ComPortError.HardwareError, String.Format("error on send -> {0}", ex.Message));
                    }
                }
            }
            else
                return SetError(ComPortError.NotOpenError, String.Format("{0} not open on send", FParams.PortName));
            return ComPortError.NoError;
        }
        /// <summary>
        /// Unlike Send, this adds no prefix or suffix and logs nothing; an empty array sends
        /// nothing and returns NoError.
        /// </summary>
        public ComPortError SendBinary(byte[] data)
        {
            if (IsOpen)
            {
                if (data.Length > 0)
                {   
                    try
                    {
                        if (!FSimulation)
                           FSerialPort.Write(data, 0, data.Length);
                    }
                    catch (Exception ex)
                    {
                        return SetError(ComPortError.HardwareError, String.Format("error on send -> {0}", ex.Message));
                    }
                }
            }
            else
                return SetError(ComPortError.NotOpenError, String.Format("{0} not open on send", FParams.PortName));
            return ComPortError.NoError;
        }
        #endregion

        #region empf
        /// <summary>
        /// Reads one chunk of at most ReadBufferSize bytes. The raw bytes go to EmpfangBytes and
        /// their ASCII decoding to Empfang, where bytes above 127 become '?' while EmpfangBytes
        /// keeps them unchanged.
        /// </summary>
        private void LeseZeichen(bool logge)
        // liest aktuellen Inhalt vom Port, soviel da ist
        {
            if (IsOpen)
            {
                if (FSimulation)
                {   if (EmpfangSim.Length>0)
                    { if (logge)
                            LoggeR(EmpfangSim);
                        Empfang = Empfang+EmpfangSim;
                        EmpfangSim = "";
                    }
                }
                else
                {   byte[] buff = new byte[FSerialPort.ReadBufferSize+1];
                    try
                    {   
                        int c=FSerialPort.Read(buff, 0, FSerialPort.ReadBufferSize);
                        if (EmpfangBytes == null) EmpfangBytes = new byte[0];
                        byte[] newb = buff.Take(c).ToArray();
                        EmpfangBytes = EmpfangBytes.Concat(newb).ToArray();
                        string s = Encoding.ASCII.GetString(buff, 0, c);
                        if (logge) LoggeR(s);
                        Empfang += s;
                    }
                    catch (TimeoutException) { } // nix vorhanden
                }
            }
        }
        /// <summary>
        /// Checks for waiting input without consuming it; returns false when the port is closed.
        /// </summary>
        private bool ZeichenDa()
        {
            int c = 0;
            bool vorhanden = false;
            if (IsOpen)
            {
                if (FSimulation)
                    c = EmpfangSim.Length;
                else
                    c = FSerialPort.BytesToRead;
                vorhanden = (c > 0);
            }
            return vorhanden;
        }
        /// <summary>
        /// NoError changes nothing, so LastErrorCode keeps the last failure until another one
        /// replaces it; success never resets it.
        /// </summary>
        private ComPortError SetError(ComPortError errCode, string errMessage)
        {
            if (errCode != ComPortError.NoError)
            {
                LastErrorCode = errCode;
                LastErrorMessage = errMessage;
                Logge(String.Format("{0}: {1}", errCode, errMessage));
            }
            return errCode;
        }
        /// <summary>
        /// Switches between reading the waiting bytes and 50 ms waits in Polle until count bytes
        /// are gathered or a timeout is reported. It queries FSerialPort directly, and ReadBinary
        /// calls it only outside simulation.
        /// </summary>
        private ComPortError ReadBinaryCount(int count, int Timeout)
        { bool vorhanden=false;
            ComPortError err = ComPortError.NoError;
            if (Timeout > 0) StarteTimer(Timeout);
            while (true)
            {
                if (FSerialPort.BytesToRead>0)
                    err=ReadBytes();
                else
                    err = Polle(50);
                if (err == ComPortError.NoError)
                    if (EmpfangBytes != null)
                        vorhanden = (EmpfangBytes.Length>=count);
                if (err != ComPortError.NoError || vorhanden)
                    break;
            }
            if (Timeout > 0) StoppeTimer();
            return err;
        }
        private ComPortError ReadBytes()
        {
            ComPortError err = ComPortError.NoError;
            byte[] buff = new byte[FSerialPort.ReadBufferSize + 1];
            try
            {
                int c = FSerialPort.Read(buff, 0, FSerialPort.ReadBufferSize);
                if (EmpfangBytes == null) EmpfangBytes = new byte[0];
                byte[] newb = buff.Take(c).ToArray();
                EmpfangBytes = EmpfangBytes.Concat(newb).ToArray();
            }
            catch (TimeoutException) { } // nix vorhanden
            catch (Exception e)
            {
                err = SetError(ComPortError.HardwareError, String.Format("{0}", e.Message));
            }
            return err;
        }
        /// <summary>
        /// Sleeps only while no timeout is pending, then checks again, so a timeout that runs out
        /// during the sleep is reported on the same call.
        /// </summary>
        private ComPortError Polle(int SleepTime)
        {
            if (!TimerOccured())
            {
                Thread.Sleep(SleepTime);    // simulierte Wartezeit in ms
                Application.DoEvents();
            }
            if (TimerOccured())
                return SetError(ComPortError.TimeoutError, String.Format("Timeout while waiting for answer from commport {0}", FParams.PortName));
            return ComPortError.NoError;
        }
        #endregion empf


        #region static
        public static string[] GetAvailablePorts()
        {
            return SerialPort.GetPortNames();
        }
        /// <summary>
        /// XORs Feld[von..bis] inclusive and then inverts the result; e.g. 0x01 and 0x02 give 0x03
        /// ^ 0xFF = 0xFC. A null array or an invalid range returns 0.
        /// </summary>
        public static byte CheckSumXor(byte[] Feld, int von, int bis)
        { byte Sum = 0;
            if (Feld == null) return 0;
            int Len = Feld.Length;
            if (von<0 || von>bis || Len<=bis) return 0;
            try
            {   Sum = Feld[von];
                for (int i = von + 1; i <= bis; i++)
                    Sum ^= Feld[i];
                Sum = (byte)(Sum ^ 0xff);
            }
            catch
            { Sum = 0; }
            return Sum;
        }
        /// <summary>
        /// Uses the same &lt;XX&gt; form as the hex log; e.g. {0x02, 0x41} gives
        /// "&lt;02&gt;&lt;41&gt;".
        /// </summary>
        public static string HexString(byte[] data)
        { StringBuilder hex = new StringBuilder();
            foreach (byte b in data)
                hex.Append("<" + b.ToString("X2") + ">");
            return hex.ToString();
        }
        /// <summary>
        /// A plain XOR of the ASCII bytes, without the inversion CheckSumXor applies; e.g. "AB"
        /// gives 0x41 ^ 0x42 = 0x03. Characters outside ASCII count as '?' (0x3F), and an empty
        /// string gives 0.
        /// </summary>
        public static byte CalcSumXor(string Data)
        {   if (Data.Length==0) return 0;
            Encoding enc=Encoding.ASCII;
            byte[] bytes = enc.GetBytes(Data);
            byte SumXor = bytes[0];
            for (int i = 1; i < bytes.Length; i++)
                SumXor ^= bytes[i];
            return SumXor;
        }
        #endregion
    }
    // Port-Parameter:===============================================
    public class PortParams
    {
        /// <summary>
        /// Defaults to COM1, 9600 baud, 8 data bits and one stop bit; Parity and Handshake start at
        /// their enum defaults, Parity.None and Handshake.None.
        /// </summary>
        public string PortName = "COM1";
        public int BaudRate = 9600;
        public Parity Parity;
        public int DataBits = 8;
        public StopBits StopBits = StopBits.One;
        public Handshake Handshake;
    }
    // Options:
    public class Options
    {
        /// <summary>
        /// AppendToSend and PrefixToSend start at AppendNothing and PrefixNothing. LoggeHex makes
        /// the send and receive logs show every character as hex.
        /// </summary>
        public enum AppendType { AppendNothing, AppendCR, AppendLF, AppendCRLF, AppendLFCR, AppendETX };
        public enum PrefixType { PrefixNothing, PrefixSTX };
        public AppendType AppendToSend;
        public PrefixType PrefixToSend;
        public bool LoggeHex;
    }
    //-----------------------------------------------
}
