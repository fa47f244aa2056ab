/*
 * Runs a TCP client for a server at ServerHost on port 32643 that handles login, serial-key, GUID
 * and trial requests through a semicolon-separated text protocol, and reports each reply by
 * raising an event. Once connected, it makes a random letter-only password, salt, IV and validator
 * and sends them RSA-encrypted in a KEYEX message. The session counts as validated when the
 * server's first reply decrypts with those values to the validator. After that, Send and OnReceive
 * encrypt and decrypt every message with Rijndael CBC under a key derived from that password and
 * salt. Before the Connected event, Send transmits plain text, so requests belong after it.
 */
namespace BelroVio
{
  using System;
  using System.IO;
  using System.Security.Cryptography;
  using System.Net.Sockets;
  using System.Text;

  internal class GraphicLoader
  {
    /// <summary>
    /// Set by the first RefreshTempSymmetricalData call and never cleared, so a reconnect reuses
    /// the same temporary secrets unless a caller refreshes them explicitly.
    /// </summary>
    private bool HasTempSymData = false;
    private const string SYM_HASH_ALGORYTHM = "SHA1";
    private const int SYM_PASS_ITERATIONS = 3;
    private const int SYM_KEYSIZE = 256;
    /// <summary>
    /// Temporary secrets sent to the server in the key exchange: 20-byte password, 10-byte salt,
    /// 16-byte IV (one Rijndael block) and 5-byte validator; each holds only ASCII codes 65–90.
    /// </summary>
    byte[] SYM_TEMP_PASS = new byte[20];
    byte[] SYM_TEMP_SALT = new byte[10];
    byte[] SYM_TEMP_IV = new byte[16];
    byte[] SYM_TEMP_VALIDATOR = new byte[5];
    /// <summary>
    /// Switches Send and OnReceive between plain text and symmetric encryption; reset on every
    /// Connect and set only in ProcessMessage when the validator matches.
    /// </summary>
    private bool HasSuccessfullyValidated = false;
    private Socket socket;
    /// <summary>
    /// Single receive buffer reused by every BeginReceive; OnReceive copies it into a string before
    /// posting the next receive.
    /// </summary>
    private byte[] dataBuffer = new byte[1024];
    internal static string ServerHost = "update.example";

    # region ERROR_PROPERTIES
    public delegate void ErrorEventHandler(string errorMessage);
    public event ErrorEventHandler Error;
    #endregion
    #region CONNECTED_PROPERTIES
    public event EventHandler Connected;
    #endregion
    #region LOGGEDIN_PROPERTIES
    public event EventHandler LoggedIn;
    #endregion
    #region VALIDATETYPE_PROPERTIES
    public delegate void ValidatedSerialEventHandler(string retString);
    public event ValidatedSerialEventHandler ValidatedSerial;

    #endregion
    #region GUIDEXISTS_PROPERTIES
    public delegate void GUIDExistsEventHandler(bool GUIDExists);
    public event GUIDExistsEventHandler GUIDExists;

    public delegate void GUIDUpdatedEventHandler(int updatesRemaining);
    public event GUIDUpdatedEventHandler GUIDUpdated;

    public delegate void GUIDValidatedEventHandler(string retMsg);
    public event GUIDValidatedEventHandler GUIDValidated;
    #endregion
    #region TRIAL_PROPERTIES
    public delegate void TrialExistsEventHandler(bool TrialExists);
    public event TrialExistsEventHandler TrialExists;

    public delegate void TrialBegunEventHandler(string retMsg);
    public event TrialBegunEventHandler TrialBegun;

    public delegate void GotTrialDataEventHandler(string retMsg);
    public event GotTrialDataEventHandler GotTrialData;

    private bool hasPurchased = false;
    public bool HasPurchased
    {
      get
      {
        return this.hasPurchased;
      }
      set
      {
        this.hasPurchased = value;
      }
    }
    #endregion

    public GraphicLoader()
    {
      socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    }

    /// <summary>
    /// Probes reachability with a throwaway socket, leaving the main socket alone: it returns true
    /// once the connect attempt completes within 3000 ms, otherwise false, and closes the probe
    /// socket in every case.
    /// </summary>
    public bool CanConnect()
    {
      Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      try
      {
        IAsyncResult result = socket.BeginConnect(ServerHost, 32643, null, null);
        bool success = result.AsyncWaitHandle.WaitOne(3000, true);
        if (!success)
        {
          return false;
        }
        return true;
      }
      finally
      {
        socket.Close();
      }
    }

    /// <summary>
    /// Replaces the socket made by the constructor with a fresh one on every call and clears the
    /// validated flag, so each connection repeats the key exchange; the result arrives
    /// asynchronously in OnConnect.
    /// </summary>
    public void Connect()
    {
      try
      {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        this.HasSuccessfullyValidated = false;

        socket.BeginConnect(ServerHost, 32643, new AsyncCallback(OnConnect), null);
      }
      catch (Exception e)
      {
        this.OnError("Connection Error: " + e.Message);
      }
    }

    /// <summary>
    /// Posts the first receive before sending KEYEX so the server's validator reply cannot arrive
    /// with no receive pending.
    /// </summary>
    private void OnConnect(IAsyncResult result)
    {
      try
      {
        socket.EndConnect(result);
        if (socket.Connected)
        {
          socket.BeginReceive(dataBuffer, 0, dataBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
          PerformKeyExchange();
        }
        else
        {
          this.OnError("Connection Error: Cannot connect to server.");
        }
      }
      catch (Exception e)
      {
        this.OnError("Connection Error: " + e.Message);
      }
    }

    /// <summary>
    /// Sets socket to null afterwards; OnReceive checks for null so a completion that fires after
    /// disconnecting does nothing.
    /// </summary>
    public void Disconnect()
    {
      if (socket != null)
      {
        if (socket.Connected)
          socket.Disconnect(false);
        socket.Close();
      }
      socket = null;
    }

    /// <summary>
    /// Builds "KEYEX;" followed by the RSA-encrypted string pass-salt-iv-validator. The '-'
    /// separator cannot clash with the secrets because they contain only letters A–Z.
    /// </summary>
    private void PerformKeyExchange()
    {
      if (!HasTempSymData)
        RefreshTempSymmetricalData();
      StringBuilder outbound = new StringBuilder();
      outbound.Append("KEYEX;");
      StringBuilder toEncrypt = new StringBuilder();
      toEncrypt.Append(GraphicLoader.ByteArrayToStr(SYM_TEMP_PASS));
      toEncrypt.Append("-");
      toEncrypt.Append(GraphicLoader.ByteArrayToStr(SYM_TEMP_SALT));
      toEncrypt.Append("-");
      toEncrypt.Append(GraphicLoader.ByteArrayToStr(SYM_TEMP_IV));
      toEncrypt.Append("-");
      toEncrypt.Append(GraphicLoader.ByteArrayToStr(SYM_TEMP_VALIDATOR));
      outbound.Append(GraphicLoader.AsymmetricalEncrypt(toEncrypt.ToString()));

      this.Send(outbound.ToString());
    }

    /// <summary>
    /// Makes new random secrets each time it is called; called between connections, the new values
    /// reach the server only through the next key exchange.
    /// </summary>
    public void RefreshTempSymmetricalData()
    {
      if (!HasTempSymData)
        HasTempSymData = true;
      SYM_TEMP_IV = RandomFillByteArray(SYM_TEMP_IV);
      SYM_TEMP_PASS = RandomFillByteArray(SYM_TEMP_PASS);
      SYM_TEMP_SALT = RandomFillByteArray(SYM_TEMP_SALT);
      SYM_TEMP_VALIDATOR = RandomFillByteArray(SYM_TEMP_VALIDATOR);
    }

    /// <summary>
    /// Returns a new array the length of the input, whose contents are not read. Each byte comes
    /// from four cryptographic random bytes whose top bit is masked off to give a non-negative seed
    /// for Random. One NextDouble from that seed is scaled to 26 steps and offset by 65; for
    /// example 0.5 gives floor(13 + 65) = 78, the letter 'N'. This keeps every byte a printable
    /// ASCII letter.
    /// </summary>
    public byte[] RandomFillByteArray(byte[] array)
    {
      RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
      byte[] returnArray = new byte[array.Length];
      byte[] random32 = new byte[4];
      for (int i = 0; i < array.Length; i++)
      {
        provider.GetBytes(random32);
        int iRandom32 = (random32[0] & 0x7F) << 24 | random32[1] << 16 | random32[2] << 8 | random32[3];
        Random seeded = new Random(iRandom32);
        // 65-90 in the Unicode ANSI chart are "A-Z"
        returnArray[i] = Convert.ToByte(Convert.ToInt32(Math.Floor(26 * seeded.NextDouble() + 65)));
      }
      return returnArray;
    }

    /// <summary>
    /// Before validation the text goes out as raw UTF-8, which is how KEYEX is sent; afterwards it
    /// is encrypted and Base64-encoded first.
    /// </summary>
    public void Send(string text)
    {
      if (socket.Connected)
      {
        string encryptedText;
        if (this.HasSuccessfullyValidated)
          encryptedText = this.SymmetricalEncrypt(text);
        else
          encryptedText = text;

        byte[] data = Encoding.UTF8.GetBytes(encryptedText);
        socket.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(OnSend), null);
      }
      else
      {
        this.OnError("Not connected.");
      }
    }

    private void OnSend(IAsyncResult result)
    {
      try
      {
        socket.EndSend(result);
      }
      catch (Exception e)
      {
        this.OnError("Sending Error: " + e.Message);
      }
    }

    /// <summary>
    /// A zero-byte read means the peer closed the connection, and no further receive is posted. Any
    /// exception here, including parse errors raised later inside ProcessMessage, is reported as a
    /// connection error.
    /// </summary>
    private void OnReceive(IAsyncResult result)
    {
      try
      {
        if (socket != null)
        {
          int bytesIn = socket.EndReceive(result);
          string text = "";
          StringBuilder builder = new StringBuilder();
          if (bytesIn > 0)
          {
            builder.Append(Encoding.UTF8.GetString(dataBuffer, 0, bytesIn));

            // Posting the next receive before processing is possible because the received bytes
            // have already been copied into the builder.
            socket.BeginReceive(dataBuffer, 0, dataBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
            if (this.HasSuccessfullyValidated)
              text = this.SymmetricalDecrypt(builder.ToString());
            else
              text = builder.ToString();
            ProcessMessage(text);
          }
        }
      }
      catch (Exception e)
      {
        this.OnError("Connection Error: " + e.Message);
      }
    }

    /// <summary>
    /// Symmetrical encrypts the plaintext
    /// </summary>
    /// <param name="_plainText">The plaintext string</param>
    /// <returns>The ciphertext string</returns>
    public string SymmetricalEncrypt(string _plainText)
    {
      byte[] plainBytes = Encoding.UTF8.GetBytes(_plainText);

      if (HasTempSymData)
      {
        PasswordDeriveBytes passDrvBytes = new PasswordDeriveBytes(this.SYM_TEMP_PASS, this.SYM_TEMP_SALT, SYM_HASH_ALGORYTHM, SYM_PASS_ITERATIONS);
        byte[] pass = passDrvBytes.GetBytes(SYM_KEYSIZE / 8);

        ICryptoTransform encryptDecryptor = new RijndaelManaged { Mode = CipherMode.CBC }.CreateEncryptor(pass, this.SYM_TEMP_IV);
        using (MemoryStream memoryStream = new MemoryStream())
        {
          byte[] ciphertext;
          using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptDecryptor, CryptoStreamMode.Write))
          {
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            cryptoStream.FlushFinalBlock();
            ciphertext = memoryStream.ToArray();
          }
          string cipherText = Convert.ToBase64String(ciphertext);
          return cipherText;
        }
      }
      return null;
    }

    /// <summary>
    /// Symmetrical decrypts the ciphertext
    /// </summary>
    /// <param name="_cipherText">The ciphertext string</param>
    /// <returns>The decrypted string</returns>
    public string SymmetricalDecrypt(string _cipherText)
    {
      byte[] cipherBytes = Convert.FromBase64String(_cipherText);
      if (HasTempSymData)
      {
        PasswordDeriveBytes passDrvBytes = new PasswordDeriveBytes(this.SYM_TEMP_PASS, this.SYM_TEMP_SALT, SYM_HASH_ALGORYTHM, SYM_PASS_ITERATIONS);
        byte[] pass = passDrvBytes.GetBytes(SYM_KEYSIZE / 8);

        ICryptoTransform encryptDecryptor = new RijndaelManaged { Mode = CipherMode.CBC }.CreateDecryptor(pass, this.SYM_TEMP_IV);
        using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
        {
          byte[] plainBytes;
          int decryptedCount;
          using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptDecryptor, CryptoStreamMode.Read))
          {
            plainBytes = new byte[cipherBytes.Length];
            decryptedCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
          }
          string plainText = Encoding.UTF8.GetString(plainBytes, 0, decryptedCount);
          return plainText;
        }
      }
      return null;
    }

    /// <summary>
    /// Encrypts a string with asymmetrical public key.
    /// </summary>
    /// <param name="inputString">The text to encrypt.</param>
    /// <returns>The encrypted text.</returns>
    private static string AsymmetricalEncrypt(string inputString)
    {
      RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider(2048);
      RSAalg.FromXmlString("<RSAKeyValue><Modulus>xYb03GvCeeYzO5l9KXa2ukvpDtp23xTcYNU8tTyUT3d6JaEOnwR2A2ljvPWDMJjJKVA/ixT7efe0YyhxHv28hdDh0R5ss3YEnRm9BwvTwkMAtu4s8CFnC2hDlXUIOBWc6JqhIBoniTmTCa60hLABxOe1uEsT3y+Pqy3XFBoB4qwMQxs6rVsBeyyRoZDHwHYwxSdb46Tc8HcmeZR6vjFha6OpeL21NjZkZuPxp6+k95IihSxS3GLyEvFycTTo8w+sk68pzTEFz3r5ByMR4sOncgEdG8Z6CZNmMb1czEFWNA6vFOWXreCbbZsc086EgpBusbQtFQhDwUeF7eJWBqwu6w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
      int keySize = SYM_KEYSIZE;

      byte[] bytesToEncrypt = System.Text.Encoding.UTF32.GetBytes(inputString);

      //the hard limit of this encryption is (2048/8)-42 = 214byte.        
      int maxLength = keySize - 42;
      int dataLength = bytesToEncrypt.Length;
      int iterations = dataLength / maxLength;
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i <= iterations; i++)
      {
        byte[] tempBytes = new byte[
              (dataLength - maxLength * i > maxLength) ? maxLength
              : dataLength - maxLength * i];
        System.Buffer.BlockCopy(bytesToEncrypt, maxLength * i, tempBytes, 0, tempBytes.Length);
        byte[] encryptedBytes = RSAalg.Encrypt(tempBytes, true);
        Array.Reverse(encryptedBytes);
        sb.Append(Convert.ToBase64String(encryptedBytes));
      }

      return sb.ToString();
    }

    /// <summary>
    /// Decrypts a string with asymmetrical private key.
    /// </summary>
    /// <param name="inputString">The message to decrypt.</param>
    /// <returns>The decrypted message.</returns>
    private static string AsymmetricalDecrypt(string inputString)
    {
      RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider(2048);
      RSAalg.FromXmlString("<RSAKeyValue>RSA_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>");

      int maxLength = 344;// the hard limit of this decryption is 2048/8=256byte.
      int iterations = inputString.Length / maxLength;
      System.Collections.ArrayList bytes = new System.Collections.ArrayList();
      for (int i = 0; i < iterations; i++)
      {
        byte[] encryptedBytes = Convert.FromBase64String(inputString.Substring(maxLength * (i), maxLength));

        Array.Reverse(encryptedBytes);
        byte[] newBytes = RSAalg.Decrypt(encryptedBytes, true);
        bytes.AddRange(newBytes);
      }
      return System.Text.Encoding.UTF32.GetString((bytes.ToArray(System.Type.GetType("System.Byte"))) as byte[]);
    }


    /// <summary>
    /// ASCII decoding maps each byte of the temporary arrays, which are all 65–90, to exactly one
    /// letter.
    /// </summary>
    private static string ByteArrayToStr(byte[] byteArray)
    {
      System.Text.Encoding enc = System.Text.Encoding.ASCII;
      return enc.GetString(byteArray);
    }

    private static int ByteArrayToInt(byte[] byteArray)
    {
      string str = byteArray.ToString();
      return int.Parse(str);
    }

    private static byte[] StrToByteArray(string str)
    {
      System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      return encoding.GetBytes(str);
    }

    /// <summary>
    /// Produces the ASCII digits of the number, for example 42 gives {0x34, 0x32}.
    /// </summary>
    private static byte[] IntToByteArray(int no)
    {
      System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      return encoding.GetBytes(no.ToString());
    }

    /// <summary>
    /// Before validation, only the server's first reply matters: if it decrypts to the validator,
    /// the session switches to encrypted mode and raises Connected; a non-matching reply is
    /// dropped. Afterwards the first field selects the handler, for example "UpdateGUID;True;3"
    /// calls ProcessUpdateGUID("True", "3"). Unknown commands are ignored.
    /// </summary>
    private void ProcessMessage(string message)
    {
      if (!HasSuccessfullyValidated)
      {
        string validator = SymmetricalDecrypt(message);
        string sent = ByteArrayToStr(SYM_TEMP_VALIDATOR);
        if (validator == sent)
        {
          HasSuccessfullyValidated = true;
          OnConnected();
        }
        return;
      }

      string[] messageArgs = message.Split(';');
      switch (messageArgs[0])
      {
        case "LOG":
          ProcessLogin(messageArgs[1]);
          break;
        case "ValidateSerial":
          ProcessValidateSerial(messageArgs[1]);
          break;
        case "GUIDExists":
          ProcessGUIDExists(messageArgs[1]);
          break;
        case "UpdateGUID":
          ProcessUpdateGUID(messageArgs[1], messageArgs[2]);
          break;
        case "ValidateGUID":
          ProcessValidateGUID(messageArgs[1]);
          break;
        case "TrialExists":
          ProcessTrialExists(messageArgs[1]);
          break;
        case "BeginTrial":
          ProcessBeginTrial(messageArgs[1]);
          break;
        case "GetTrialData":
          ProcessGetTrial(messageArgs[1]);
          break;
      }
    }

    public void Login(string username, string password)
    {
      // Sends the password inside the message body; it is encrypted only when the session has
      // already been validated.
      Send("LOG;" + username + ";" + password);
    }

    public void ValidateSerialKey(string serial)
    {
      // Appends a fixed third field, 1, after the serial.
      Send("ValidateSerial;" + serial + ";" + 1);
    }

    public void CheckGUIDExists()
    {
      Send("GUIDExists;");
    }

    public void UpdateGUID(string guid)
    {
      Send("UpdateGUID;" + guid);
    }

    public void ValidateGUID(string guid)
    {
      Send("ValidateGUID;" + guid);
    }

    public void CheckTrialExists()
    {
      Send("TrialExists;");
    }

    public void BeginTrial()
    {
      Send("BeginTrial;");
    }

    public void GetTrialData()
    {
      Send("GetTrialData;");
    }
    #region MESSAGE_PROCESSORS
    /// <summary>
    /// bool.Parse accepts "True" or "False" in any case and throws otherwise; that exception
    /// reaches OnReceive's handler.
    /// </summary>
    private void ProcessLogin(string message)
    {
      bool result = bool.Parse(message);
      if (result)
      {
        this.OnLoggedIn();
      }
      else
      {
        this.OnError("LOGINFAIL");
      }
    }

    private void ProcessValidateSerial(string message)
    {
      this.OnValidatedSerial(message);
    }
    private void ProcessGUIDExists(string result)
    {
      this.OnGUIDExists(bool.Parse(result));
    }
    /// <summary>
    /// The count is parsed before success is checked, so a malformed count throws even on a failure
    /// reply.
    /// </summary>
    private void ProcessUpdateGUID(string result, string _changesRemianing)
    {
      bool success = bool.Parse(result);
      int changesRemaining = int.Parse(_changesRemianing);
      if (success)
      {
        this.OnUpdatedGUID(changesRemaining);
      }
      else
      {
        this.OnError("GUIDFAIL");
      }
    }
    private void ProcessValidateGUID(string result)
    {
      this.OnValidatedGUID(result);
    }
    private void ProcessTrialExists(string result)
    {
      this.OnTrialExists(bool.Parse(result));
    }
    private void ProcessBeginTrial(string result)
    {
      this.OnBeginTrial(result);
    }
    private void ProcessGetTrial(string result)
    {
      this.OnGetTrial(result);
    }
    #endregion

    #region ON_EVENT_FUNCTIONS
    /// <summary>
    /// Called from every catch block and for failure replies, with messages such as "LOGINFAIL" and
    /// "GUIDFAIL".
    /// </summary>
    protected void OnError(string errorMessage)
    {
      this.Error(errorMessage);
    }
    /// <summary>
    /// Raised only after validation succeeds, with null sender and arguments; subscribers can start
    /// sending requests from here.
    /// </summary>
    protected void OnConnected()
    {
      if (this.Connected != null)
        this.Connected(null, null);
    }
    protected void OnLoggedIn()
    {
      this.LoggedIn(null, null);
    }
    protected void OnValidatedSerial(String returnString)
    {
      this.ValidatedSerial(returnString);
    }
    protected void OnGUIDExists(bool guidExists)
    {
      this.GUIDExists(guidExists);
    }
    protected void OnUpdatedGUID(int changesLeft)
    {
      this.GUIDUpdated(changesLeft);
    }
    protected void OnValidatedGUID(String retMsg)
    {
      this.GUIDValidated(retMsg);
    }
    protected void OnTrialExists(bool retMsg)
    {
      this.TrialExists(retMsg);
    }
    protected void OnBeginTrial(String retMsg)
    {
      this.TrialBegun(retMsg);
    }
    protected void OnGetTrial(String retMsg)
    {
      this.GotTrialData(retMsg);
    }
    #endregion
  }
}
