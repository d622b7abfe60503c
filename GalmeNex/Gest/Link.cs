/*
 * Reads and writes a remote device's memory, and calls routines on it by address, over either a
 * TCP socket or a serial port, chosen by StruParNg.PortType. Callers set the connection
 * properties, call Connect, then use the typed Read/Write helpers. These pass through public
 * dispatchers to a per-transport routine that encodes the command into the shared BuffOut.
 * Ethernet commands go out as one packet with an 8-byte header, and the reply is read at a fixed
 * length. Serial commands are split into checksummed sub-frames that the device acknowledges. A
 * connection or socket failure sets DemoMode, after which nothing is sent and reads return
 * zero-filled buffers.
 */
namespace GalmeNex.Gest {
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;

using System.Threading;

/// <summary>
/// Every command is encoded into the single BuffOut buffer (and, on serial, ParzBuffOut), so one
/// transfer must finish before the next begins on the same instance.
/// </summary>
public class Link {

  private Master MyMaster;
  // length buffer output RS232
  public const int RS232_MAX_LEN_DATI = 250;
  // numero di prove per la trasmissione del buffer su RS232
  private const int N_PROVE = 3;
  // buffer out (comandi di alta velocità)
  private byte[] ParzBuffOut;

  // ------------------------------
  //	Gestione connessioni
	//-------------------------------

	private bool Is_Connect = false;
	/// <summary>
	/// Payload bytes per serial sub-frame: 12 in the default mode, raised to RS232_MAX_LEN_DATI
	/// when the high-speed probe in ConnectRS232 succeeds.
	/// </summary>
	private int RS232_MAX_SOTTO_BLOCCO = 12;
	private SerialPort RS232;
	/// <summary>
	/// Frame counter sent as the second byte of every serial sub-frame; reset to 1 on connect and
	/// advanced after each acknowledged frame, wrapping from 255 to 0.
	/// </summary>
	private byte ContaBl;
	/// <summary>
	/// Start byte of every serial frame and the byte a reply must begin with; 90 in the default
	/// mode and 85 in high-speed mode, where InviaBloccoRs232 adds no flags to the length byte.
	/// </summary>
	private byte SYNC = 90;

	// lunghezza massima valore trasferibile su Ethernet
	public const int MAXLENDATI = 1024;
	public const int MAXLENDATI_TX = 1024;

	// buffer output
	private byte[] BuffOut;

	// socket di comunicazione verso NG35
	private Socket Ng35Connect;

	// costanti operazioni sui dati
	private const int IDREADCHARMEMORY =  17;	// 0x11
	private const int IDREADINTMEMORY  =  19; // 0x13
	private const int IDREADINT32MEMORY=  3; // 0x03
	private const int IDWRITECHARMEMORY = 16; // 0x10
	private const int IDWRITEINTMEMORY = 18;  // 0x12
	private const int IDWRITEMEMORY=2;

	// costanti operazioni su file system
	private const int IDWRITEFLASH  = 5; // 0x05
	private const int IDOPENDEVICEFLASH  = 6; // 0x06
	private const int IDCLOSEDEVICEFLASH  = 7; // 0x07
	private const int INTPC296ERRORWRITEFLASH = 2;
	private const int INTPC296ERROROWERFLOWFLASH=3;
	private const int INTPC296ERRORALLOCFLASH=4;
	private const int INTPC296ERRORALLOC1FLASH=75;
	private const int INTPC296ERRORCONDFLASH=76;
	//costanti per chiamata interrupt ibatch
	private int _MultByte = 0;
	/// <summary>
	/// Command byte for CallIfs; TestEthFast sets it together with _MultByte, which scales the
	/// parameter count in the Ethernet call header.
	/// </summary>
	private int _IDCALLIFS=4;//IDIFS

	// flag modalità demo
	internal bool DemoMode=false;


	// apertura connessione
	private TpcCon OpenConnect;

	// struttura interna passaggio parametri get/set
  public SystemNg StruParNg;

  // constructor
  //------------
  public Link(Master My) {
    // store the master reference
    MyMaster=My;

    // StruParNg starts zeroed, so PortType is ETHERNET and IpAddr is null until the properties are
    // set.
    InitializeInternalResource();
  }

  // initialize the internal resource
  // --------------------------------
  private void InitializeInternalResource() {
    // 1044 bytes hold the 8-byte Ethernet header plus MAXLENDATI payload bytes, with room to
    // spare.
    BuffOut=new byte[1044];

  	// Sized from the initial sub-block size of 12, giving 412 bytes; this still fits the largest
  	// serial frame of 3 header bytes, 250 payload bytes and the checksum.
  	ParzBuffOut=new byte[RS232_MAX_SOTTO_BLOCCO+400];
  	// -1 is not a TpcCon member and marks that Connect has not been called; Close tests for it.
  	OpenConnect=(TpcCon)(-1);
  }



	// set demoMode
	public bool IsDemoVersion {
		get { return DemoMode; }
		set { DemoMode=value; }
	}
	// set port type
	// -------------
	public TpcCon PortType {
	  get { return StruParNg.PortType; }
	  set
	  {
	    // Only the two enum values are accepted, since every dispatcher throws "NO TYPE" for
	    // anything else.
	    if(value!=TpcCon.ETHERNET && value!=TpcCon.RS232)
	      throw new Exception("NO TYPE");
	    StruParNg.PortType=value;
	  }
	}
	// set Baudrate
	// -------------
	public int BaudRate {
	  get { return StruParNg.TypeRS232.Baud; }
	  set { StruParNg.TypeRS232.Baud=value; }
	}

	// set ComPort
	// -------------
	public int ComPort {
	  get { return StruParNg.TypeRS232.NumPorta; }
	  set
	  {
	    // The raw value is stored first and then corrected: zero or negative port numbers become
	    // 1, which ConnectRS232 opens as COM1.
	    StruParNg.TypeRS232.NumPorta=value;
	    // check min value
	    if(!(StruParNg.TypeRS232.NumPorta>0)) StruParNg.TypeRS232.NumPorta=1;
	  }
	}

	// set RS232 TIMEOUT
	// -----------------
	public int RS232TimeOut {
	  get { return StruParNg.TypeRS232.TimeOutRisp; }
	  set
	  {
	  	// Used as the serial ReadTimeout in milliseconds; zero or negative values become 5000.
	  	StruParNg.TypeRS232.TimeOutRisp=value;
	    // check min value
	    if(!(StruParNg.TypeRS232.TimeOutRisp>0)) StruParNg.TypeRS232.TimeOutRisp=5000;
	  }
	}

	// set IpAddr
	// ----------
	public string IpAddr {
	  get { return StruParNg.TypeEthernet.IpAddr; }
	  set {
	      // Only the empty string is replaced by the default address; null is stored as is, which
	      // makes IPAddress.Parse in ConnectEth throw and so sets DemoMode.
	      StruParNg.TypeEthernet.IpAddr=value;
	      if(StruParNg.TypeEthernet.IpAddr=="") StruParNg.TypeEthernet.IpAddr="10.0.0.80";
		}
	}

	// set IPPort
	// ----------
	public int IPPort {
	  get { return StruParNg.TypeEthernet.IpPort; }
	  set
	  {
	      // Zero or negative ports are replaced by 6000.
	      StruParNg.TypeEthernet.IpPort=value;
	      // check min value
	      if(!(StruParNg.TypeEthernet.IpPort>0)) StruParNg.TypeEthernet.IpPort=6000;
		}
	}

	// set EthernetTimeOut
	// -------------------
	public int EthernetTimeOut {
	  get { return StruParNg.TypeEthernet.TimeOutRisp; }
	  set
	  {
		  // Applied to both the send and the receive timeout of the socket, in milliseconds; zero
		  // or negative values become 5000.
		  StruParNg.TypeEthernet.TimeOutRisp=value;
	     // check min value
	     if(!(StruParNg.TypeEthernet.TimeOutRisp>0)) StruParNg.TypeEthernet.TimeOutRisp=5000;
		}
  }
  /// <summary>
  /// Picks the CallIfs command byte and parameter multiplier from MyMaster.EthFastMode: fast mode
  /// gives 9 and 4, otherwise 4 and 0, so in normal mode the parameter-count byte of an Ethernet
  /// call is 0.
  /// </summary>
  private void TestEthFast() {
    if(MyMaster.EthFastMode) {
      _IDCALLIFS=7+2;
      _MultByte=4;
    }
    else {
      _IDCALLIFS=4;
      _MultByte=0;
    }
  }

  public struct EthType {
    public string IpAddr;
    public int IpPort;
    public int TimeOutRisp;
  }
  public struct Ser {
    public int NumPorta;
    public int Baud;
    public int TimeOutRisp;
  }
  /// <summary>
  /// Connection settings read by Connect, ConnectEth and ConnectRS232 and exposed through the
  /// properties above; both timeouts are in milliseconds.
  /// </summary>
  public struct SystemNg {
  	public TpcCon PortType;
    public EthType TypeEthernet;
    public Ser TypeRS232;
  }
  /// <summary>
  /// Selects the transport in every dispatcher; OpenConnect also holds the out-of-range value -1 to
  /// mean not connected.
  /// </summary>
  public enum TpcCon : int {
    ETHERNET = 0,
    RS232 = 1,
  }

  /// <summary>
  /// Call after the properties are set. The connect routines report a failed connection by setting
  /// DemoMode rather than by throwing, so IsDemoVersion shows the outcome.
  /// </summary>
  public void Connect() {
    if(StruParNg.PortType==TpcCon.ETHERNET) {
      TestEthFast();
      ConnectEth();
      OpenConnect=TpcCon.ETHERNET;
    }
    else if(StruParNg.PortType==TpcCon.RS232) {
      // no FAST Mode above 16 character
      MyMaster.EthFastMode=false;
      // Fast mode is cleared before TestEthFast, so serial calls use command byte 4 and multiplier
      // 0.
      TestEthFast();
      ConnectRS232();
      OpenConnect=TpcCon.RS232;
    }
    else
      throw new Exception("NO TYPE");
  }

  public void Close() {
    // Throws if Connect was never called. After closing the active transport, it also closes each
    // entry of MyMaster.MyClient.
    if(OpenConnect==(TpcCon)(-1)) throw new Exception("NO CONNECT");
    if(OpenConnect==TpcCon.ETHERNET) Ng35Connect.Close();
    if(OpenConnect==TpcCon.RS232) RS232.Close();
    for(int i=0; i<MyMaster.MyClient.Count; i++)  MyMaster.MyClient[i].Close();
  }





  private void ConnectEth()
  {
    try{
 	  // A new socket is created on every Connect, and IpAddr must be a literal IP address because
 	  // IPAddress.Parse does no name lookup.
 	  Ng35Connect=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);

	  // inizializza IP address
	  IPAddress ip=IPAddress.Parse(StruParNg.TypeEthernet.IpAddr);
	  IPEndPoint ipend=new IPEndPoint(ip,StruParNg.TypeEthernet.IpPort);
	  Ng35Connect.ReceiveTimeout=StruParNg.TypeEthernet.TimeOutRisp;
	  Ng35Connect.SendTimeout=StruParNg.TypeEthernet.TimeOutRisp;

 	  Ng35Connect.Connect(ipend);
	}
	catch
	{
	  // Any failure, such as a bad address or a refused connection, switches to DemoMode without
	  // showing a message.
	  DemoMode=true;
	}
  }

  /// <summary>
  /// Opens COM&lt;n&gt; with 8 data bits, no parity, one stop bit and no handshake. It probes the
  /// device first in high-speed mode and, if that fails, again in the default mode.
  /// </summary>
  private void ConnectRS232()
  {
	// While Is_Connect is true, a serial timeout in InviaBloccoRs232 throws instead of showing a
	// message; the probe reads below rely on that to detect failure.
	Is_Connect=true;
	try {
      RS232=new SerialPort("COM"+StruParNg.TypeRS232.NumPorta.ToString(),StruParNg.TypeRS232.Baud,Parity.None,8,StopBits.One);

      RS232.ReadTimeout=StruParNg.TypeRS232.TimeOutRisp;
	  RS232.Handshake=Handshake.None;

	  // The frame counter restarts at 1 for each new connection.
	  ContaBl=1;
	  RS232.Open();
		// High-speed settings for the probe: 250-byte sub-frames, sync byte 85 and a 15 ms reply
		// timeout.
		RS232_MAX_SOTTO_BLOCCO=RS232_MAX_LEN_DATI;
		SYNC=85;RS232.ReadTimeout=15;
	  // Probe read of one 32-bit value at a fixed address; only success matters and the value is
	  // discarded. Once the retries run out, a timeout throws and control passes to the fallback
	  // below.
	  int Tmp=ReadInt32(536874496);
		RS232.ReadTimeout=StruParNg.TypeRS232.TimeOutRisp;
	}
	catch
	{
	  // Fallback to the default mode: the configured timeout, 12-byte sub-frames and sync byte 90;
	  // MyMaster is also told that high speed is off.
	  RS232.ReadTimeout=StruParNg.TypeRS232.TimeOutRisp;
		RS232_MAX_SOTTO_BLOCCO=12;SYNC=90;
		MyMaster.RS232_Hispeed=false;
	  try {
		// Second probe; if it also fails, the link runs in DemoMode.
		int Tmp=ReadInt32(536874496);}
        catch {DemoMode=true;}
	}
	// Cleared so that later timeouts are reported through MessageError and return null instead of
	// throwing.
	Is_Connect=false;
}




/// <summary>
/// Sends the first Ndati bytes of BufferOut in one Send call. In DemoMode nothing is sent, and a
/// socket error is reported and switches to DemoMode for all later calls.
/// </summary>
private void EthPut(int Ndati, byte[] BufferOut) {
  if(DemoMode) return;
  try {
	Ng35Connect.Send(BufferOut,Ndati,SocketFlags.None);
	}
  catch(SocketException e) {
	MyMaster.MessageError(e.Message);
	DemoMode=true;
  }
}

	// leggi dati da porta ethernet
	// -----------------------------
	private byte[] EthRead(int LenDati)
	{
		byte[] Buffer1,BuffIn;

		int Valore=0;
     	int LenRead=0;

		Buffer1=new byte[LenDati];
        BuffIn=new byte[LenDati];
 		// In DemoMode the zero-filled buffer is returned, so every Ethernet read yields zeros.
 		if(DemoMode)
           return BuffIn;
	  	try	{

			// Receive may return fewer bytes than requested, so chunks are appended to BuffIn
			// until LenDati bytes have arrived.
			while(LenRead<LenDati) {
				Valore=Ng35Connect.Receive(Buffer1,LenDati,SocketFlags.None);
				// A zero-byte receive means the peer closed the connection; turning it into a
				// SocketException sends it down the same error path as a timeout.
				if(Valore==0) throw new SocketException((int)SocketError.ConnectionReset);
				for(int i=0; i<Valore;i++) {
					BuffIn[LenRead++]=Buffer1[i];
					}
				}
		 	return BuffIn;

	  	}
		catch (SocketException e) {
		  // On error, the partly filled buffer is returned with zeros after the bytes already
		  // received, and DemoMode is set.
		  MyMaster.MessageError(e.Message);
		  DemoMode=true;
		  return BuffIn;
		}
	}

	// invia comando su RS232
	// ---------------------
	private byte[] InviaBloccoRs232(int Len,int LenRx)
	{
	byte[] Retu,BuffIn;

	  // In DemoMode a zero buffer of the expected reply length is returned without touching the
	  // port.
	  if(DemoMode) {
		BuffIn=new byte[LenRx];
		return BuffIn;
	  }
      Retu=new byte[1];
	  try {
	  int Contaout,Totin,Contain,i,j,k,n,m;
	  int NumProve;
	  bool UltimoBlocco;


	  // Each pass sends the whole message from its first sub-frame; a new pass starts only when
	  // the final reply fails its checksum.
	  while(true) {
	  // Gestione sotto blocchi
	  Contaout=0;
	  // NumProve counts failures across all sub-frames of one pass and restarts at each pass.
	  NumProve=0;
		  // gestione sotto blocchi
		  k=RS232_MAX_SOTTO_BLOCCO;
		  UltimoBlocco=false;
		  while(UltimoBlocco==false)	  {
		  	j=0;
		  	ParzBuffOut[j++]=SYNC;
		  	ParzBuffOut[j++]=ContaBl;
			// BuffOut is cut into frames of SYNC, counter, length byte, payload and checksum.
			// Example with 12-byte sub-frames: Len 30 gives payloads of 12, 12 and 6 bytes, while
			// with Len 24 the second frame is the last because exactly 12 bytes remain.
			if((Len-Contaout)<RS232_MAX_SOTTO_BLOCCO)  {
				k=Len-Contaout;
				UltimoBlocco=true;
				}
			if((Len-Contaout)==RS232_MAX_SOTTO_BLOCCO) UltimoBlocco=true;
			ParzBuffOut[j++]=(byte)k;
			// In the default mode the length byte also carries position flags: 0x30 when the whole
			// message fits one frame, 0x10 on the first of several frames, 0x20 on the last and
			// none in between. Len 30 gives 0x1C, 0x0C, 0x26, and Len 6 gives 0x36.
			if(SYNC==90) {
				if(Len<RS232_MAX_SOTTO_BLOCCO) ParzBuffOut[j-1]=(byte)(ParzBuffOut[j-1] | 0x30);
				else {
					if(UltimoBlocco) ParzBuffOut[j-1]=(byte)(ParzBuffOut[j-1] | 0x20);
					else {
						if(Contaout==0) ParzBuffOut[j-1]=(byte)(ParzBuffOut[j-1] | 0x10);
					}
				}
			}
			// Contaout advances only here, so at the flag test above it still held this frame's
			// offset, which is 0 only for the first frame.
			for(i=0;i<k;i++) ParzBuffOut[j++]=BuffOut[Contaout++];
			// lunghezza da ricevere
			if(!UltimoBlocco) n=1;
			else {
				// Intermediate frames expect only the 1-byte sync acknowledgement; the last frame
				// of a read expects sync, LenRx data bytes and a checksum.
				if(LenRx>0) n=LenRx+2;
				else n=1;
			}
			while(true) {
				// After the copy loop i equals k, so the length is the 3 header bytes plus the
				// payload; InviaRs232 appends the checksum itself.
				Retu=InviaRs232(i+3, n,out m);
				if(m!=0) {
				  // Gives up at the fourth failure in a pass, because the post-increment compares
				  // 0, 1 and 2 with N_PROVE before it matches. Each earlier failure pauses 1 s and
				  // flushes stale input, then the same frame is resent.
				  if(NumProve++==N_PROVE) {
				  	Retu=null;
				  	if(m==1) {
						// During ConnectRS232 the timeout becomes an exception; otherwise it is
						// reported and the caller gets null.
						if(Is_Connect) throw new Exception("RS232 TIMEOUT RX");
						MyMaster.MessageError("RS232 TIMEOUT RX");
				  	}
				  	else
					  MyMaster.MessageError("RS232 ERROR SYNC");

		    		return null;
				  }
				  System.Threading.Thread.Sleep(1000);
		          RS232.DiscardInBuffer();
		        }
				else
					break;
			  }
		  }
		  // Reply check for reads longer than one byte: the byte sum of sync and data, wrapping at
		  // 256 and then bit-inverted, must equal the trailing byte. Outgoing frames in InviaRs232
		  // use the same rule.
		  byte Somma=0;
		  if(LenRx>1) {
			for(j=0;j<LenRx+1;j++)	 Somma+=Retu[j];
			Somma=(byte)~Somma;
			if(Somma!=Retu[LenRx+1]) {
				if(NumProve++==N_PROVE) {
					Retu=null;
					MyMaster.MessageError("RS232 ERROR SYNC");
					}
				// After a bad checksum, input is flushed and the outer loop resends the whole
				// message.
				System.Threading.Thread.Sleep(1000);
				RS232.DiscardInBuffer();
		        }
			else
				break;
		  }
		  // Writes pass LenRx 0, so they return null once the last acknowledgement has arrived.
		  if(LenRx==0) return null;
		  // A one-byte read skips the checksum test and is unpacked here.
		  BuffIn=new byte[Retu.Length-2];
		  System.Array.Copy(Retu,1,BuffIn,0,BuffIn.Length);
		  return BuffIn;
		}
		// Strips the leading sync byte and the trailing checksum, so a reply of LenRx+2 bytes
		// yields LenRx data bytes.
		BuffIn=new byte[Retu.Length-2];
		System.Array.Copy(Retu,1,BuffIn,0,BuffIn.Length);
	    return BuffIn;
	  }
	  catch(SocketException  e) {
	    // Only socket exceptions are caught here; others, such as the timeout thrown during
	    // connection, reach the caller.
	    Retu=null;
		MyMaster.MessageError(e.Message);
	    return Retu;
	  }
	}

	// invia un frame su RS232
	// -----------------------
	private byte[] InviaRs232(int Len,int LenRx,out int Ret)
	{
		int i,Inizio;
		byte Somma;
		byte[] BuffIn;
		Somma=0;
		BuffIn=new byte[LenRx];
		// Checksum: the byte sum of the frame, wrapping at 256, then inverted. Example: bytes 90,
		// 1, 3 sum to 94, giving a checksum of 161.
		for(i=0;i<Len;i++) Somma+=ParzBuffOut[i];
		Somma=(byte)~Somma;
		ParzBuffOut[Len]=Somma;
		BuffIn[0]=0;
		try	{
			RS232.Write(ParzBuffOut,0,Len+1);
			Inizio = Environment.TickCount;
			while(true) {
				// Busy-waits against ReadTimeout, measured in milliseconds with
				// Environment.TickCount, until exactly LenRx bytes are buffered; a count that
				// skips past LenRx ends in a timeout.
				if((Environment.TickCount-Inizio) > RS232.ReadTimeout) {
					Ret=1;
					return null;
				}
	            if(RS232.BytesToRead==LenRx)
					break;
	        }
	   		RS232.Read(BuffIn,0,LenRx);
	   	}
		catch {
			Ret=1;
			return null;
		}
		// A reply that does not start with the current sync byte fails just like a timeout, so Ret
		// is 1 for every failure.
		if(BuffIn[0]!=SYNC) {
			Ret=1;
			return null;
		}
		// The counter advances only for acknowledged frames, so a resent frame carries the same
		// number.
		ContaBl++;
		Ret=0;
		return BuffIn;
	}







	// molto simile a read char a parte la lunghezza del dato
	public sbyte ReadSbyte(int AddrVar) {
	  // Reinterprets the raw byte as signed: 0xFF reads as -1.
	  byte[] BuffIn=ReadCharMemory(AddrVar,1);
	  return (sbyte)BuffIn[0];
	}

	// leggi un byte dalla memoria del namic
	// -------------------------------------
	public byte ReadByte(int AddrVar) {
	  byte[] BuffIn=ReadCharMemory(AddrVar,1);
	  return BuffIn[0];
	}
	// leggi un intero dalla memoria del namic
	// ---------------------------------------
	public Int16 ReadInt16(int AddrVar) {
	  Int16[]  BuffIn=ReadIntMemory(AddrVar,1);
	  return BuffIn[0];
	}
	public UInt16 ReadUint16(int AddrVar) {
	  Int16[]  BuffIn=ReadIntMemory(AddrVar,1);
	  // Same 16-bit read, reinterpreted as unsigned: -1 becomes 65535.
	  return (UInt16)BuffIn[0];
	}
	// leggi un doppio intero dalla memoria del namic
	// ----------------------------------------------
	public int ReadInt32(int AddrVar) {
	  int[]  BuffIn=ReadInt32Memory(AddrVar,1);
	  return BuffIn[0];
	}

	// leggi un double dalla memoria del namic
	// ---------------------------------------
	public double ReadDouble(int AddrVar) {
	  double Val;
	  byte[] BuffIn=ReadCharMemory(AddrVar,8);
	  byte[] BuffIn1 = new byte[8];
	  // The device sends the 8 bytes in the reverse of the order BitConverter uses here, so they
	  // are flipped before conversion; WriteDouble flips them back.
	  for(int i=0;i<8;i++) BuffIn1[i]=BuffIn[7-i];
	  Val=BitConverter.ToDouble(BuffIn1,0);
	  return Val;
	}




	// leggi caratteri
	// ----------------
	public byte[] ReadCharMemory(int Addr,int LenData)
	{
	  // Each public memory call dispatches on the configured PortType, not on the transport that
	  // Connect recorded in OpenConnect.
	  if(StruParNg.PortType==TpcCon.ETHERNET) return ReadCharMemoryEth(Addr,LenData);
	  else if(StruParNg.PortType==TpcCon.RS232) return ReadCharMemoryRS232(Addr,LenData);
	  else
	    throw new Exception("NO TYPE");
	}

	// leggi 8 bit : RS 232
	// ---------------
	private byte[] ReadCharMemoryRS232(int Addr,int LenData)
	{
        // Serial reads carry their length in a single byte, capped here at RS232_MAX_LEN_DATI.
        if(LenData>RS232_MAX_LEN_DATI) {
		  throw new Exception("MAX LEN DATA");
		}
		BuffOut[0]=IDREADCHARMEMORY;
		// Serial read request: command, little-endian address, then one length byte, 6 bytes in
		// all.
		BuffOut[1]=(byte)Addr;
		BuffOut[2]=(byte)(Addr >> 8);
		BuffOut[3]=(byte)(Addr >> 16);
		BuffOut[4]=(byte)(Addr >> 24);
		BuffOut[5]=(byte)LenData;
		byte[] BuffIn=InviaBloccoRs232(6,LenData);
		return BuffIn;
	}

	// leggi 8 bit : Ethernet
	// ---------------
	private byte[] ReadCharMemoryEth(int Addr,int LenData)
	{
        if(LenData>MAXLENDATI) {
		  throw new Exception("MAX LEN DATA");
		}
		// Ethernet header: command, a zero byte, a 16-bit byte count and a 32-bit address, both
		// little-endian. Example: 300 bytes at address 0x1000 give 17, 0, 44, 1, 0, 16, 0, 0.
		BuffOut[0]=IDREADCHARMEMORY;
		BuffOut[1]=0;
		BuffOut[2]=(byte)LenData;
		BuffOut[3]=(byte)(LenData >> 8);
		BuffOut[4]=(byte)Addr;
		BuffOut[5]=(byte)(Addr >> 8);
		BuffOut[6]=(byte)(Addr >> 16);
		BuffOut[7]=(byte)(Addr >> 24);
		EthPut(8,BuffOut);
		// The reply is exactly LenData bytes, with no framing or checksum.
		byte[] BuffIn=EthRead(LenData);
		return BuffIn;
	}
	// leggi 16 bit
	// --------------
	public Int16[] ReadIntMemory(int Addr,int LenData)
	{
	  if(StruParNg.PortType==TpcCon.ETHERNET) return ReadIntMemoryEth(Addr,LenData);
	  else if(StruParNg.PortType==TpcCon.RS232) return ReadIntMemoryRS232(Addr,LenData);
	  else
	    throw new Exception("NO TYPE");
	}

	// leggi 16 bit : RS 232
	// ----------------
	private Int16[] ReadIntMemoryRS232(int Addr,int LenData)
	{
		byte[] BuffIn;
		Int16[] BuffTx=new Int16[LenData];
        // 125 values fill 250 bytes, the serial length limit.
        if(LenData>125) {
		  throw new Exception("MAX LEN DATA");
		}
		BuffIn=new byte[LenData*2];
		BuffOut[0]=IDREADINTMEMORY;
		BuffOut[1]=(byte)Addr;
		BuffOut[2]=(byte)(Addr >> 8);
		BuffOut[3]=(byte)(Addr >> 16);
		BuffOut[4]=(byte)(Addr >> 24);
		// The length byte counts bytes, not values.
		BuffOut[5]=(byte)(LenData*2);
		BuffIn=InviaBloccoRs232(6,LenData*2);
		int j=0;
		for(int i=0;i<LenData;i++) {
		  // Values arrive low byte first: bytes 0x34, 0x12 give 0x1234, which is 4660.
		  BuffTx[i]=(short)((short)(BuffIn[j+1]*256) + BuffIn[j]);
		  j+=2;
		  }
		return BuffTx;
	}
		// leggi 16 bit : Ethernet
	// ---------------
	private Int16[] ReadIntMemoryEth(int Addr,int LenData)
	{
		byte[] BuffIn;
		Int16[] BuffTx=new Int16[LenData];
        // MAXLENDATI is a byte limit, so at most 512 16-bit values.
        if(LenData>MAXLENDATI/2) {
		  throw new Exception("MAX LEN DATA");
		}
		BuffIn=new byte[LenData*2];
		BuffOut[0]=IDREADINTMEMORY;
		BuffOut[1]=0;
		BuffOut[2]=(byte)(LenData*2);
		BuffOut[3]=(byte)((LenData*2) >> 8);
		BuffOut[4]=(byte)Addr;
		BuffOut[5]=(byte)(Addr >> 8);
		BuffOut[6]=(byte)(Addr >> 16);
		BuffOut[7]=(byte)(Addr >> 24);
		EthPut(8,BuffOut);
		BuffIn=EthRead(LenData*2);
		int j=0;
		for(int i=0;i<LenData;i++) {
		  BuffTx[i]=(short)((short)(BuffIn[j+1]*256) + BuffIn[j]);
		  j+=2;
		  }
		return BuffTx;
	}


	//leggi 32 bit
	//----------------
	public Int32[] ReadInt32Memory(int Addr,int LenData)
	{
	  if(StruParNg.PortType==TpcCon.ETHERNET) return ReadInt32MemoryEth(Addr,LenData);
	  else if(StruParNg.PortType==TpcCon.RS232) return ReadInt32MemoryRS232(Addr,LenData);
	  else
	    throw new Exception("NO TYPE");
	}

	//leggi 32 bit : RS 232
	//-------------
	private Int32[] ReadInt32MemoryRS232(int Addr, int LenData)
	{
	byte[] BuffIn;
	Int32[] BuffTx=new Int32[LenData];

        // At most 62 values, which is 248 bytes.
        if(LenData>RS232_MAX_LEN_DATI/4) {
		  throw new Exception("MAX LEN DATA");
		}
	    BuffIn=new byte[LenData*4];
		BuffOut[0]=IDREADINT32MEMORY;
		BuffOut[1]=(byte)Addr;
		BuffOut[2]=(byte)(Addr >> 8);
		BuffOut[3]=(byte)(Addr >> 16);
		BuffOut[4]=(byte)(Addr >> 24);
		BuffOut[5]=(byte)(LenData*4);
		BuffIn=InviaBloccoRs232(6,LenData*4);
		int j=0;
		for(int i=0;i<LenData;i++) {
		  // Each value is assembled from its top byte down: bytes 0x78, 0x56, 0x34, 0x12 give
		  // 0x12345678.
		  BuffTx[i]=BuffIn[j+3];
		  BuffTx[i]=BuffTx[i]<<8;
		  BuffTx[i]=BuffTx[i]+BuffIn[j+2];
		  BuffTx[i]=BuffTx[i]<<8;
		  BuffTx[i]=BuffTx[i]+BuffIn[j+1];
		  BuffTx[i]=BuffTx[i]<<8;
		  BuffTx[i]=BuffTx[i]+BuffIn[j];
		  j+=4;
		  }
		return BuffTx;
	}

	//leggi 32 bit : Ethernet
	//-------------
	private Int32[] ReadInt32MemoryEth(int Addr,int LenData)
	{
		byte[] BuffIn;
		int Lung=LenData*4;
		Int32[] BuffTx=new Int32[LenData];

        // At most 256 values, which is 1024 bytes.
        if(LenData>MAXLENDATI/4) {
		  throw new Exception("MAX LEN DATA");
		}
	    BuffIn=new byte[Lung];
		BuffOut[0]=IDREADINT32MEMORY;
		BuffOut[1]=0;
		BuffOut[2]=(byte)Lung;
		BuffOut[3]=(byte)(Lung >> 8);
		BuffOut[4]=(byte)Addr;
		BuffOut[5]=(byte)(Addr >> 8);
		BuffOut[6]=(byte)(Addr >> 16);
		BuffOut[7]=(byte)(Addr >> 24);
		EthPut(8,BuffOut);
		BuffIn=EthRead(Lung);
		int j=0;
		for(int i=0;i<LenData;i++) {
		  BuffTx[i]=BuffIn[j+3];
		  BuffTx[i]=BuffTx[i]<<8;
		  BuffTx[i]=BuffTx[i]+BuffIn[j+2];
		  BuffTx[i]=BuffTx[i]<<8;
		  BuffTx[i]=BuffTx[i]+BuffIn[j+1];
		  BuffTx[i]=BuffTx[i]<<8;
		  BuffTx[i]=BuffTx[i]+BuffIn[j];
		  j+=4;
		  }
		return BuffTx;
	}
	// scrivi 8 bit
	// ------------
	public void WriteSbyte(int AddrVar,sbyte Val) {
	  byte[] BuffVal=new byte[1];
	  // The cast keeps the bit pattern, so -1 is sent as 0xFF.
	  BuffVal[0]=(byte)Val;
	  WriteCharMemory(AddrVar,1,BuffVal);
	}

	// scrivi un byte in memoria
	// -------------------------
	public void WriteByte(int AddrVar,byte Val) {
	  byte[] BuffVal=new byte[1];
	  BuffVal[0]=Val;
	  WriteCharMemory(AddrVar,1,BuffVal);
	}

	// scrivi un intero in memoria
	// ----------------------------
	public void WriteInt16(int AddrVar,Int16 Val) {
	  Int16[]  BuffVal=new Int16[1];
	  BuffVal[0]=Val;
	  WriteIntMemory(AddrVar,1,BuffVal);
	}
	public void WriteUint16(int AddrVar,UInt16 Val) {
	  Int16[]  BuffVal=new Int16[1];
	  // In the default unchecked context the cast keeps the 16 bits, so 65535 goes out as 0xFF,
	  // 0xFF.
	  BuffVal[0]=(Int16)Val;
	  WriteIntMemory(AddrVar,1,BuffVal);
	}
	// scrivi un doppio intero in memoria
	// -----------------------------------
	public void WriteInt32(int AddrVar,int Val) {
	  int[]  BuffVal=new int[1];
	  BuffVal[0]=Val;
	  WriteInt32Memory(AddrVar,1,BuffVal);
	}

	// scrivi un double in memoria
	// ---------------------------
	public void WriteDouble(int AddrVar,double Val) {
	  byte[] BuffVal=new byte[8];
	  byte[] BuffOut1 = new byte[8];

	  BuffVal=BitConverter.GetBytes(Val);
	  // Reverses BitConverter's byte order to match ReadDouble.
	  for(int i=0;i<8;i++) BuffOut1[i]=BuffVal[7-i];
	  WriteCharMemory(AddrVar,8,BuffOut1);
	}




	// scrivi caratteri
	// ----------------
	public void WriteCharMemory(int Addr,int LenData,byte[] BuffTx)
	{
	  if(StruParNg.PortType==TpcCon.ETHERNET) {
		WriteCharMemoryEth(Addr,LenData,BuffTx);
      }
	  else if(StruParNg.PortType==TpcCon.RS232) {
        WriteCharMemoryRS232(Addr,LenData,BuffTx);
	  }
	  else
	    throw new Exception("NO TYPE");
	}

	// scrivi 8 bit : RS232
	// ------------------
	private void WriteCharMemoryRS232(int Addr,int LenData,byte[] BuffTx)
	{
        if(LenData>RS232_MAX_LEN_DATI) {
		  throw new Exception("MAX LEN DATA");
		}
		// Serial write: command, little-endian address, then the payload. No length byte is sent;
		// the size travels only in the sub-frame length bytes.
		BuffOut[0]=IDWRITECHARMEMORY;
		BuffOut[1]=(byte)Addr;
		BuffOut[2]= (byte)(Addr >> 8);
		BuffOut[3]= (byte)(Addr >> 16);
		BuffOut[4]= (byte)(Addr >> 24);
		for(int i=0;i<LenData;i++) BuffOut[5+i]=BuffTx[i];
		// With LenRx 0, only the sync acknowledgements are checked and nothing is returned.
		InviaBloccoRs232(5+LenData,0);
	}

	// scrivi 8 bit : Ethernet
	// ------------------
	private void WriteCharMemoryEth(int Addr,int LenData,byte[] BuffTx)
	{
        if(LenData>MAXLENDATI) {
		  throw new Exception("MAX LEN DATA");
		}
		BuffOut[0]=IDWRITECHARMEMORY;
		BuffOut[1]=0;
		BuffOut[2]=(byte)LenData;
		BuffOut[3]=(byte)(LenData >> 8);
		BuffOut[4]=(byte)Addr;
		BuffOut[5]=(byte)(Addr >> 8);
		BuffOut[6]=(byte)(Addr >> 16);
		BuffOut[7]=(byte)(Addr >> 24);
		// The payload follows the 8-byte header in the same packet, and no reply is read.
		for(int i=0;i<LenData;i++) BuffOut[8+i]=BuffTx[i];
		EthPut(8+LenData,BuffOut);
	}

	// scrivi 16 bit
	// ------------
	public void WriteIntMemory(int Addr,int LenData,Int16[] BuffTx)
	{
	  if(StruParNg.PortType==TpcCon.ETHERNET) {
		WriteIntMemoryEth(Addr,LenData,BuffTx);
      }
	  else if(StruParNg.PortType==TpcCon.RS232) {
        WriteIntMemoryRS232(Addr,LenData,BuffTx);
	  }
	  else
	    throw new Exception("NO TYPE");
	}
	// scrivi 16 bit : RS232
	// ------------------
	private void WriteIntMemoryRS232(int Addr,int LenData, Int16[] BuffTx)
	{
        if(LenData>125) {
		  throw new Exception("MAX LEN DATA");
		}
		byte []BuffTxByte=new byte[LenData*2];
		int j=0;
		for(int i=0;i<LenData;i++)	{
		  // Values go out low byte first, matching ReadIntMemory.
		  BuffTxByte[j]=(byte)BuffTx[i];
		  BuffTxByte[j+1]=(byte)(BuffTx[i]>>8);
		  j+=2;
		}

		BuffOut[0]=IDWRITEINTMEMORY;
		BuffOut[1]=(byte)Addr;
		BuffOut[2]=(byte)(Addr >> 8);
		BuffOut[3]=(byte)(Addr >> 16);
		BuffOut[4]=(byte)(Addr >> 24);
		for(int i=0;i<LenData*2;i++)	 BuffOut[5+i]=BuffTxByte[i];
		InviaBloccoRs232(5+LenData*2,0);
	}

	// scrivi 16 bit : Ethernet
	// ------------------
	private void WriteIntMemoryEth(int Addr,int LenData, Int16[] BuffTx)
	{
        if(LenData>MAXLENDATI/2) {
		  throw new Exception("MAX LEN DATA");
		}
		byte []BuffTxByte=new byte[LenData*2];
		int j=0;
		for(int i=0;i<LenData;i++)	{
		  BuffTxByte[j]=(byte)BuffTx[i];
		  BuffTxByte[j+1]=(byte)(BuffTx[i]>>8);
		  j+=2;
		}
		// From here on LenData is a byte count, used for both the header and the copy loop.
		LenData*=2;
		BuffOut[0]=IDWRITEINTMEMORY;
		BuffOut[1]=0;
		BuffOut[2]=(byte)LenData;
		BuffOut[3]=(byte)(LenData >> 8);
		BuffOut[4]=(byte)Addr;
		BuffOut[5]=(byte)(Addr >> 8);
		BuffOut[6]=(byte)(Addr >> 16);
		BuffOut[7]=(byte)(Addr >> 24);
		for(int i=0;i<LenData;i++)	 BuffOut[8+i]=BuffTxByte[i];
		EthPut(8+LenData,BuffOut);
	}

	// scrivi 32 bit
	// ---------------
	public void WriteInt32Memory(int Addr,int LenData, int[] BuffTx)
	{
	  if(StruParNg.PortType==TpcCon.ETHERNET) {
		WriteInt32MemoryEth(Addr,LenData,BuffTx);
      }
	  else if(StruParNg.PortType==TpcCon.RS232) {
        WriteInt32MemoryRS232(Addr,LenData,BuffTx);
	  }
	  else
	    throw new Exception("NO TYPE");
	}

	// scrivi 32 bit: RS232
	// --------------
	private void WriteInt32MemoryRS232(int Addr,int LenData, int[] BuffTx)
	{
        if(LenData>RS232_MAX_LEN_DATI/4) {
		  throw new Exception("MAX LEN DATA");
		}
		byte []BuffTxByte=new byte[LenData*4];
		int j=0;
		for(int i=0;i<LenData;i++)	{
		  // Each value is split into four bytes, low byte first.
		  BuffTxByte[j]=(byte)BuffTx[i];
		  BuffTxByte[j+1]=(byte)(BuffTx[i]>>8);
		  BuffTxByte[j+2]=(byte)(BuffTx[i]>>16);
		  BuffTxByte[j+3]=(byte)(BuffTx[i]>>24);
		  j+=4;
		}

		BuffOut[0]=IDWRITEMEMORY;
		BuffOut[1]=(byte)Addr;
		BuffOut[2]=(byte)(Addr >> 8);
		BuffOut[3]=(byte)(Addr >> 16);
		BuffOut[4]=(byte)(Addr >> 24);
		for(int i=0;i<LenData*4;i++)	 BuffOut[5+i]=BuffTxByte[i];
		InviaBloccoRs232(5+LenData*4,0);
	}

	// scrivi 32 bit : Ethernet
	// --------------
	private void WriteInt32MemoryEth(int Addr,int LenData, int[] BuffTx)
	{
        if(LenData>MAXLENDATI/4) {
		  throw new Exception("MAX LEN DATA");
		}
		byte []BuffTxByte=new byte[LenData*4];
		int j=0;
		for(int i=0;i<LenData;i++)	{
		  BuffTxByte[j]=(byte)BuffTx[i];
		  BuffTxByte[j+1]=(byte)(BuffTx[i]>>8);
		  BuffTxByte[j+2]=(byte)(BuffTx[i]>>16);
		  BuffTxByte[j+3]=(byte)(BuffTx[i]>>24);
		  j+=4;
		}
		// Converted to a byte count: 256 values become 1024, sent as 0, 4 in the header.
		LenData*=4;
		BuffOut[0]=IDWRITEMEMORY;
		BuffOut[1]=0;
		BuffOut[2]=(byte)LenData;
		BuffOut[3]=(byte)(LenData >> 8);
		BuffOut[4]=(byte)Addr;
		BuffOut[5]=(byte)(Addr >> 8);
		BuffOut[6]=(byte)(Addr >> 16);
		BuffOut[7]=(byte)(Addr >> 24);
		for(int i=0;i<LenData;i++)	 BuffOut[8+i]=BuffTxByte[i];
		EthPut(8+LenData,BuffOut);
	}

	// chiama interrupt con i risultati in chiamata
	// --------------------------------------------
	public byte[] CallIfs(int Addr,byte Nret, byte Nparam, byte[] Parametri,byte[] TipoParam)
	{
	  // Calls a routine at Addr on the device with packed parameters and returns its raw result
	  // bytes, or null when Nret is 0.
	  if(StruParNg.PortType==TpcCon.ETHERNET) return CallIfsEth(Addr,Nret,Nparam,Parametri,TipoParam);
	  else if(StruParNg.PortType==TpcCon.RS232) return CallIfsRS232(Addr,Nret,Nparam,Parametri,TipoParam);
	  else
	    throw new Exception("NO TYPE");
	}

	// chiama interrupt con i risultati in chiamata
	// --------------------------------------------
	private byte[] CallIfsRS232(int Addr,byte Nret, byte Nparam, byte[] Parametri,byte[] TipoParam)
	{
    int k=0;

    // Serial call frame: the command byte from TestEthFast, the little-endian address, then the
    // parameters, with no count byte.
    BuffOut[k++]=(byte)_IDCALLIFS;
	BuffOut[k++]=(byte)(Addr);
	BuffOut[k++]=(byte)(Addr>>8);
	BuffOut[k++]=(byte)(Addr>>16);
	BuffOut[k++]=(byte)(Addr>>24);
	byte[] Retu;

	int PosPar=0;
	for(int i=0;i<Nparam;i++) {
		// TipoParam gives each parameter's width: 4 copies four bytes, any other value copies
		// eight, and PosPar then moves on by the TipoParam value itself. Example: widths 4 and 8
		// take Parametri bytes 0-3 and then 4-11.
		if(TipoParam[i]==4) {
			BuffOut[k++]=Parametri[PosPar];
			BuffOut[k++]=Parametri[PosPar+1];
			BuffOut[k++]=Parametri[PosPar+2];
			BuffOut[k++]=Parametri[PosPar+3];
		}
		else {
			BuffOut[k++]=Parametri[PosPar];
			BuffOut[k++]=Parametri[PosPar+1];
			BuffOut[k++]=Parametri[PosPar+2];
			BuffOut[k++]=Parametri[PosPar+3];
			BuffOut[k++]=Parametri[PosPar+4];
			BuffOut[k++]=Parametri[PosPar+5];
			BuffOut[k++]=Parametri[PosPar+6];
			BuffOut[k++]=Parametri[PosPar+7];
			}
	    PosPar+=TipoParam[i];
		}

		// The serial reply is always read as 4 data bytes, whatever Nret is; Nret only decides
		// whether they are returned.
		Retu=InviaBloccoRs232(k,4);
		if(Nret>0) // ritorna parametri
			return Retu;
		else
			return null;
	}
	// chiama interrupt con i risultati in chiamata
	// --------------------------------------------
	private byte[] CallIfsEth(int Addr,byte Nret, byte Nparam, byte[] Parametri,byte[] TipoParam)
	{
      int k=0;

	  BuffOut[k++]=(byte)_IDCALLIFS;
	  BuffOut[k++]=0;
	  // The call header puts Nret and the scaled parameter count where memory commands put the
	  // byte count. Example in fast mode: 3 parameters give 12.
	  BuffOut[k++]=Nret;
	  BuffOut[k++]=(byte)(Nparam*_MultByte);
	  BuffOut[k++]=(byte)(Addr);
	  BuffOut[k++]=(byte)(Addr>>8);
	  BuffOut[k++]=(byte)(Addr>>16);
	  BuffOut[k++]=(byte)(Addr>>24);

	  byte[] Retu;

	  int PosPar=0;
		for(int i=0;i<Nparam;i++) {
		  if(TipoParam[i]==4) {
		  	BuffOut[k++]=Parametri[PosPar];
		  	BuffOut[k++]=Parametri[PosPar+1];
		  	BuffOut[k++]=Parametri[PosPar+2];
		  	BuffOut[k++]=Parametri[PosPar+3];
		    }
		  else {
		  	BuffOut[k++]=Parametri[PosPar];
		  	BuffOut[k++]=Parametri[PosPar+1];
		  	BuffOut[k++]=Parametri[PosPar+2];
		  	BuffOut[k++]=Parametri[PosPar+3];
		  	BuffOut[k++]=Parametri[PosPar+4];
		  	BuffOut[k++]=Parametri[PosPar+5];
		  	BuffOut[k++]=Parametri[PosPar+6];
		  	BuffOut[k++]=Parametri[PosPar+7];
		    }
		  PosPar+=TipoParam[i];
	    }

	  // Header and parameters go out in one packet of k bytes.
	  EthPut(k,BuffOut);

	  // Exactly Nret reply bytes are read, so Nret is a byte count here.
	  if(Nret>0) {
		 // ritorna parametri
		 Retu=EthRead(Nret);
		 return Retu;
		}
      else
		return null;
	}
}
} //end of root namespace
