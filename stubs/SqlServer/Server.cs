// Stands in for Microsoft SQL Server: a TDS 7.x listener on 127.0.0.1 keeping each database as an SQLite file.
// Usage: SqlServerStub <port> <datadir> [user] [password]  (or SQLSTUB_PORT, SQLSTUB_DATA, SQLSTUB_USER, SQLSTUB_PASSWORD)
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

record DbInfo(int Id, string Name, string File);

static class Server
{
    public static string Dir, User, Pswd;
    public static readonly object Lock = new object();
    public static List<DbInfo> Dbs = new List<DbInfo>();
    public static Dictionary<int, Session> Sessions = new Dictionary<int, Session>();
    static int nextSpid = 51;
    static string CatFile => Path.Combine(Dir, "databases.txt");

    static string Arg(string[] a, int i, string env, string def) => a.Length > i ? a[i] : Environment.GetEnvironmentVariable(env) ?? def;

    static void Main(string[] a)
    {
        int port = int.Parse(Arg(a, 0, "SQLSTUB_PORT", "1433"));
        Dir = Path.GetFullPath(Arg(a, 1, "SQLSTUB_DATA", "sqldata"));
        User = Arg(a, 2, "SQLSTUB_USER", "sa");
        Pswd = Arg(a, 3, "SQLSTUB_PASSWORD", "");
        Directory.CreateDirectory(Dir);
        if (File.Exists(CatFile))
            foreach (var l in File.ReadAllLines(CatFile)) { var f = l.Split('\t'); Dbs.Add(new DbInfo(int.Parse(f[0]), f[1], f[2])); }
        if (Find("master") == null) { string m = Path.Combine(Dir, "master.mdf"); File.Create(m).Dispose(); Register("master", m); }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{port}, data in {Dir}");
        while (true)
        {
            var s = new Session(listener.AcceptTcpClient());
            new Thread(s.Run) { IsBackground = true }.Start();
        }
    }

    public static DbInfo Find(string name)
    {
        lock (Lock) return Dbs.Find(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public static void Register(string name, string file)
    {
        lock (Lock)
        {
            var old = Find(name);
            Dbs.Remove(old);
            Dbs.Add(new DbInfo(old?.Id ?? Dbs.Select(d => d.Id).DefaultIfEmpty(0).Max() + 1, old?.Name ?? name, file));
            Save();
        }
    }

    public static void Unregister(DbInfo d) { lock (Lock) { Dbs.Remove(d); Save(); } }

    static void Save() => File.WriteAllLines(CatFile, Dbs.Select(d => $"{d.Id}\t{d.Name}\t{d.File}"));

    public static int NewSpid(Session s) { lock (Lock) { Sessions[nextSpid] = s; return nextSpid++; } }

    // Windows paths: "C:\x\y.mdf" -> <datadir>/C/x/y.mdf, "x\y.mdf" -> <datadir>/x/y.mdf, "/x/y" as given
    public static string MapPath(string p)
    {
        p = p.Replace('\\', '/');
        if (p.Length > 1 && p[1] == ':') p = Path.Combine(Dir, p.Substring(0, 1), p.Substring(2).TrimStart('/'));
        return Path.GetFullPath(Path.Combine(Dir, p));
    }
}

partial class Session
{
    readonly TcpClient client;
    Stream st;
    readonly TdsWriter w = new TdsWriter();
    public int Spid;
    public string App = "", Host = "", Pid = "", Addr = "", Login = "", LoginDb = "master", Db = "master";
    public DateTime LoginTime = DateTime.Now;
    public readonly ManualResetEventSlim Exited = new ManualResetEventSlim();
    SqliteConnection conn;
    bool inTran;
    long tranId;
    int pktSize = 4096;

    public Session(TcpClient c) { client = c; c.NoDelay = true; }

    public void Close()
    {
        try { client.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
        client.Close();
    }

    byte[] ReadN(int n)
    {
        var b = new byte[n];
        for (int got = 0, k; got < n; got += k)
            if ((k = st.Read(b, got, n - got)) <= 0) return null;
        return b;
    }

    public void Run()
    {
        try
        {
            st = client.GetStream();
            while (true)
            {
                var ms = new MemoryStream();
                int type = 0, status = -1;
                byte[] h;
                do
                {
                    if ((h = ReadN(8)) == null) return;
                    type = h[0];
                    if (status < 0) status = h[1];
                    var body = ReadN((h[2] << 8 | h[3]) - 8);
                    if (body == null) return;
                    ms.Write(body);
                } while ((h[1] & 1) == 0);
                Handle(type, status, ms.ToArray());
                w.Send(st, pktSize, Spid);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
        catch (Exception e) { Console.Error.WriteLine($"session {Spid} ended: {e}"); }
        finally
        {
            lock (Server.Lock) if (Spid > 0 && Server.Sessions.TryGetValue(Spid, out var s) && s == this) Server.Sessions.Remove(Spid);
            conn?.Dispose();
            client.Close();
            Exited.Set();
        }
    }

    void Handle(int type, int status, byte[] d)
    {
        if ((type == 1 || type == 3 || type == 14) && (status & 0x18) != 0) Reset((status & 0x08) != 0);
        switch (type)
        {
            case 18: // PRELOGIN: version 11.0, encryption not supported, no MARS
                w.Bytes(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 11, 0, 0x0B, 0xB8, 0, 0, 2, 0, 0 });
                break;
            case 16: LoginReq(d); break;
            case 1:
                {
                    int p = TdsReader.Body(d);
                    Request(Encoding.Unicode.GetString(d, p, d.Length - p), new Dictionary<string, object>(), false);
                    break;
                }
            case 3: Rpc(d); break;
            case 14: Tm(d); break;
            case 6: w.Done(0xFD, 0x20, 0, 0); break;
            default: throw new IOException("unexpected packet type " + type);
        }
    }

    void LoginReq(byte[] d)
    {
        int U(int off) => BitConverter.ToUInt16(d, off);
        string F(int off) => Encoding.Unicode.GetString(d, U(off), U(off + 2) * 2);
        pktSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        Pid = BitConverter.ToUInt32(d, 16).ToString();
        Host = F(36); Login = F(40); App = F(48);
        var pw = d.AsSpan(U(44), U(46) * 2).ToArray();
        for (int i = 0; i < pw.Length; i++) { int b = pw[i] ^ 0xA5; pw[i] = (byte)(b >> 4 | (b & 0x0F) << 4); }
        Addr = Convert.ToHexString(d, 72, 6);
        string db = F(68);
        LoginDb = db.Length > 0 ? db : "master";
        // Only the single login given at start-up is accepted, checked by plain string comparison;
        // SQL Server checks logins against its own security catalog and also offers integrated
        // Windows authentication.
        if (Login != Server.User || Encoding.Unicode.GetString(pw) != Server.Pswd)
            Fail(18456, $"Login failed for user '{Login}'.");
        else if (Server.Find(LoginDb) == null)
            Fail(4060, $"Cannot open database \"{LoginDb}\" requested by the login. The login failed.");
        else
        {
            Spid = Server.NewSpid(this);
            UseDb(LoginDb, "master");
            LoginDb = Db;
            w.EnvB(7, TdsWriter.Coll, new byte[0]);
            w.LoginAck();
            w.Env(4, pktSize.ToString(), pktSize.ToString());
            w.Done(0xFD, 0, 0, 0);
        }
    }

    void Fail(int num, string msg)
    {
        w.Error(num, 14, msg);
        w.Done(0xFD, 2, 0, 0);
        w.Send(st, pktSize, 0);
        throw new IOException(msg);
    }

    // pooled connection reused: back to the login database, open transaction rolled back
    void Reset(bool tran)
    {
        if (tran && inTran) { Exec("ROLLBACK"); inTran = false; }
        if (!Db.Equals(LoginDb, StringComparison.OrdinalIgnoreCase) && Server.Find(LoginDb) != null) { UseDb(LoginDb, null); }
    }

    void Rpc(byte[] d)
    {
        var r = new TdsReader(d, TdsReader.Body(d));
        int len = r.U16();
        string proc = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Ucs(len);
        r.U16();
        var vals = new List<object>();
        var prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        while (r.More && r.Peek != 0x80 && r.Peek != 0xFF)
        {
            string name = r.Ucs(r.B());
            r.B();
            object v = r.Value();
            vals.Add(v);
            if (vals.Count > 2) prm[name] = v;
        }
        // Only sp_executesql is run here, whether it is named or sent as procedure id 10; every
        // other procedure gets error 2812, including system procedures such as sp_prepare that SQL
        // Server runs.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            w.Error(2812, 16, $"Could not find stored procedure '{proc}'.");
            w.Done(0xFE, 2, 0xE0, 0);
            return;
        }
        Request(vals.Count > 0 ? vals[0] as string ?? "" : "", prm, true);
    }

    void Tm(byte[] d)
    {
        var r = new TdsReader(d, TdsReader.Body(d));
        int req = r.U16();
        var id = BitConverter.GetBytes(tranId);
        try
        {
            if (req == 5)
            {
                Exec("BEGIN"); inTran = true;
                w.EnvB(8, BitConverter.GetBytes(++tranId), new byte[0]);
            }
            else if (req == 7 || req == 8)
            {
                if (!inTran) throw new SqlErr(3902, "The transaction request has no corresponding BEGIN TRANSACTION.");
                Exec(req == 7 ? "COMMIT" : "ROLLBACK"); inTran = false;
                w.EnvB(req == 7 ? 9 : 10, new byte[0], id);
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e)
        {
            w.Error(e is SqlErr se ? se.Num : 50000, 16, e.Message);
            w.Done(0xFD, 2, 0, 0);
        }
    }
}
