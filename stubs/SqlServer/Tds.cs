// Stands in for Microsoft SQL Server: TDS 7.x token writer and request reader of the stand-in server.
using System.Text;

namespace SqlServerStub;

class Col { public string Name = ""; public char T; public byte Scale; public bool Max; }

class SqlErr : Exception { public int Num; public SqlErr(int num, string msg) : base(msg) { Num = num; } }

class TdsWriter
{
    public MemoryStream Ms = new MemoryStream();
    public long LastDone = -1;
    public static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    public void B(int v) => Ms.WriteByte((byte)v);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(long v) { for (int i = 0; i < 4; i++) B((int)(v >> (8 * i))); }
    public void I64(long v) { for (int i = 0; i < 8; i++) B((int)(v >> (8 * i))); }
    public void Bytes(byte[] b) => Ms.Write(b, 0, b.Length);
    public void BStr(string s) { B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    void UStr(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    // a token whose body follows a 2-byte length
    void Tok(int tok, Action body)
    {
        B(tok); long p = Ms.Position; U16(0); body();
        long e = Ms.Position; Ms.Position = p; U16((int)(e - p - 2)); Ms.Position = e;
    }

    public void Env(int type, string nv, string ov) => Tok(0xE3, () => { B(type); BStr(nv); BStr(ov); });
    public void EnvB(int type, byte[] nv, byte[] ov) => Tok(0xE3, () => { B(type); B(nv.Length); Bytes(nv); B(ov.Length); Bytes(ov); });
    public void Error(int num, int cls, string msg) => Tok(0xAA, () => { I32(num); B(1); B(cls); UStr(msg); BStr("ZALNESQL"); BStr(""); I32(1); });
    public void LoginAck() => Tok(0xAD, () => { B(1); Bytes(new byte[] { 0x74, 0, 0, 4 }); BStr("Microsoft SQL Server"); Bytes(new byte[] { 11, 0, 0, 0 }); });

    public void Done(int tok, int status, int cmd, long count) { LastDone = Ms.Position; B(tok); U16(status); U16(cmd); I64(count); }

    // the last DONE of a reply must not carry DONE_MORE
    public void Final()
    {
        if (LastDone >= 0 && LastDone + 13 == Ms.Length) { Ms.Position = LastDone + 1; B(Ms.GetBuffer()[LastDone + 1] & ~1); Ms.Position = Ms.Length; }
        else Done(0xFD, 0, 0, 0);
    }

    public void Send(Stream s, int size, int spid)
    {
        byte[] d = Ms.ToArray(); int pos = 0, id = 1;
        do
        {
            int n = Math.Min(size - 8, d.Length - pos);
            var p = new byte[n + 8];
            new byte[] { 4, (byte)(pos + n >= d.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, (byte)id++, 0 }.CopyTo(p, 0);
            Array.Copy(d, pos, p, 8, n);
            s.Write(p, 0, p.Length); pos += n;
        } while (pos < d.Length);
        s.Flush(); Ms.SetLength(0); LastDone = -1;
    }

    public void Table(List<Col> cols, List<object[]> rows)
    {
        B(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            // Every column goes out with user type 0 and the nullable flag set, and every decimal
            // with precision 38, whatever the data holds; SQL Server reports each column's
            // declared type, precision and nullability.
            I32(0); U16(1);
            switch (c.T)
            {
                case 'i': B(0x26); B(4); break;
                case 's': B(0x26); B(2); break;
                case 't': B(0x26); B(1); break;
                case 'l': B(0x26); B(8); break;
                case 'b': B(0x68); B(1); break;
                case 'f': B(0x6D); B(8); break;
                case 'd': B(0x6F); B(8); break;
                case 'm': B(0x6A); B(17); B(38); B(c.Scale); break;
                case 'x': B(0xA5); U16(c.Max ? 0xFFFF : 8000); break;
                default: B(0xE7); U16(c.Max ? 0xFFFF : 8000); Bytes(Coll); break;
            }
            BStr(c.Name);
        }
        foreach (var r in rows)
        {
            B(0xD1);
            for (int i = 0; i < cols.Count; i++) Val(cols[i], r[i]);
        }
    }

    void Val(Col c, object v)
    {
        bool nul = v == null || v is DBNull;
        int n = c.T switch { 'i' => 4, 's' => 2, 't' => 1, 'l' => 8, 'b' => 1, 'f' => 8, 'd' => 8, 'm' => 17, _ => 0 };
        if (n > 0 && nul) { B(0); return; }
        switch (c.T)
        {
            case 'i': case 's': case 't': case 'l':
                B(n); long x = Convert.ToInt64(v); for (int i = 0; i < n; i++) B((int)(x >> (8 * i))); return;
            case 'b': B(1); B((bool)v ? 1 : 0); return;
            case 'f': B(8); Bytes(BitConverter.GetBytes((double)v)); return;
            case 'd':
                var d = (DateTime)v; B(8); I32((d.Date - Epoch).Days); I32((long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond)); return;
            case 'm':
                decimal m = (decimal)v, p = 1;
                for (int i = 0; i < c.Scale; i++) p *= 10;
                int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(m) * p));
                B(17); B(m < 0 ? 0 : 1); I32(bits[0]); I32(bits[1]); I32(bits[2]); I32(0); return;
        }
        byte[] b = nul ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
        if (!c.Max) { if (nul) U16(0xFFFF); else { U16(b.Length); Bytes(b); } }
        else if (nul) I64(-1);
        else { I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); }
    }
}

class TdsReader
{
    readonly byte[] d; public int P;
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    public TdsReader(byte[] data, int pos) { d = data; P = pos; }
    public bool More => P < d.Length;
    public int Peek => d[P];
    public int B() => d[P++];
    public int U16() { int v = d[P] | d[P + 1] << 8; P += 2; return v; }
    public uint U32() { uint v = BitConverter.ToUInt32(d, P); P += 4; return v; }
    public byte[] Take(int n) { var b = d.AsSpan(P, n).ToArray(); P += n; return b; }
    public string Ucs(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    // skips ALL_HEADERS (TDS 7.2 and later)
    public static int Body(byte[] data) => data.Length >= 4 && BitConverter.ToInt32(data, 0) is int n && n >= 4 && n <= data.Length ? n : 0;

    byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(d, P); P += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = U32()) != 0;) ms.Write(Take((int)n));
        return ms.ToArray();
    }

    // one RPC parameter value: TYPE_INFO then the value
    public object Value()
    {
        int t = B(), n;
        switch (t)
        {
            case 0x26: B(); n = B(); return n == 0 ? null : n == 1 ? B() : n == 2 ? (short)U16() : n == 4 ? (int)U32() : BitConverter.ToInt64(Take(8));
            case 0x68: B(); n = B(); return n == 0 ? null : B() != 0;
            case 0x6D: B(); n = B(); return n == 0 ? null : n == 4 ? BitConverter.ToSingle(Take(4)) : BitConverter.ToDouble(Take(8));
            // Decimal, numeric and money parameters reach the caller as double here, so digits
            // beyond double precision are lost; SQL Server keeps the exact declared precision and
            // scale.
            case 0x6A: case 0x6C:
                {
                    B(); B(); int scale = B(); n = B();
                    if (n == 0) return null;
                    bool neg = B() == 0; var b = new byte[16]; Take(n - 1).CopyTo(b, 0);
                    return (double)new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), neg, (byte)scale);
                }
            case 0x6F:
                B(); n = B();
                if (n == 0) return null;
                if (n == 4) { int days = U16(); return Epoch.AddDays(days).AddMinutes(U16()); }
                int dd = (int)U32(); return Epoch.AddDays(dd).AddTicks((long)Math.Round(U32() * (double)TimeSpan.TicksPerSecond / 300));
            case 0x6E:
                B(); n = B();
                if (n == 0) return null;
                long money = n == 4 ? (int)U32() : (long)(int)U32() << 32 | U32();
                return (double)(money / 10000m);
            case 0x24: B(); n = B(); return n == 0 ? null : new Guid(Take(16)).ToString();
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    bool text = t != 0xA5 && t != 0xAD;
                    if (text) Take(5);
                    byte[] b = max == 0xFFFF ? Plp() : (n = U16()) == 0xFFFF ? null : Take(n);
                    if (b == null || !text) return b;
                    return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
        }
        // Parameter types not handled above, such as date, time, datetime2, datetimeoffset or xml,
        // are refused here, while SQL Server accepts them.
        throw new SqlErr(8009, $"The stand-in does not take parameters of TDS type 0x{t:X2}.");
    }
}
