// Stands in for Microsoft SQL Server: runs the T-SQL a session sends, rewritten to SQLite or acted on directly.
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

record Tok(char K, string S); // K: w word, s string, q quoted name, p @variable, n number, o operator

partial class Session
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "use", "select", "insert", "update", "delete", "if", "else", "create", "drop", "alter", "truncate", "backup", "restore", "exec", "execute", "kill", "dbcc" };
    Dictionary<string, object> prm;
    List<List<Tok>> stmts;
    bool rpc;
    Dictionary<string, (long Id, string Type)> objs = new Dictionary<string, (long, string)>(StringComparer.OrdinalIgnoreCase);

    static bool Is(Tok t, string w) => t.K == 'w' && t.S.Equals(w, StringComparison.OrdinalIgnoreCase);
    static bool Op(List<Tok> s, int i, string o) => i < s.Count && s[i].K == 'o' && s[i].S == o;

    static List<Tok> Lex(string s)
    {
        var t = new List<Tok>();
        char At(int i) => i < s.Length ? s[i] : '\0';
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            if ((c == 'N' || c == 'n') && At(i + 1) == '\'') c = s[++i];
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c;
                var sb = new StringBuilder();
                for (i++; i < s.Length; sb.Append(s[i++]))
                    if (s[i] == close) { if (At(i + 1) != close) break; i++; }
                i++;
                t.Add(new Tok(c == '\'' ? 's' : 'q', sb.ToString()));
                continue;
            }
            if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
            {
                int b = i++;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@' || (char.IsDigit(c) && s[i] == '.'))) i++;
                t.Add(new Tok(c == '@' ? 'p' : char.IsDigit(c) ? 'n' : 'w', s.Substring(b, i - b)));
                continue;
            }
            string op = i + 1 < s.Length && s.Substring(i, 2) is "<>" or ">=" or "<=" or "!=" ? s.Substring(i, 2) : c.ToString();
            t.Add(new Tok('o', op));
            i += op.Length;
        }
        return t;
    }

    // statements of a batch, split where a statement keyword begins at bracket depth 0; "else" stands alone
    static List<List<Tok>> Split(List<Tok> toks)
    {
        var r = new List<List<Tok>>();
        List<Tok> cur = null;
        int depth = 0;
        foreach (var k in toks)
        {
            if (k.K == 'o' && k.S == ";" && depth == 0) { cur = null; continue; }
            if (k.K == 'o') depth += k.S == "(" ? 1 : k.S == ")" ? -1 : 0;
            if (cur == null || depth == 0 && k.K == 'w' && Starts.Contains(k.S) && !Continues(cur, k))
            {
                r.Add(cur = new List<Tok>());
            }
            cur.Add(k);
            if (Is(k, "else") && cur.Count == 1) cur = null;
        }
        return r;
    }

    static bool Continues(List<Tok> cur, Tok k)
    {
        if (cur.Count == 0) return false;
        string prev = cur[cur.Count - 1].S.ToLowerInvariant(), w = k.S.ToLowerInvariant();
        if (prev is "union" or "all" or "except" or "intersect" or "on") return true;
        return Is(cur[0], "insert") && w is "select" or "exec" or "execute"
            && !cur.Any(x => Is(x, "values") || Is(x, "select") || Is(x, "exec") || Is(x, "execute"));
    }

    // runs one batch (or the statement of sp_executesql) and ends the reply
    void Request(string sql, Dictionary<string, object> p, bool isRpc)
    {
        prm = p; rpc = isRpc;
        bool ok = false;
        string old = Db;
        try
        {
            stmts = Split(Lex(sql));
            for (int i = 0; i < stmts.Count;) i = Exec(i);
            ok = true;
        }
        catch (SqlErr e) { w.Error(e.Num, 16, e.Message); }
        catch (SqliteException e)
        {
            var m = Regex.Match(e.Message, "no such (table|column): ([^']+)");
            if (!m.Success) w.Error(e.Message.Contains("syntax error") ? 102 : 50000, 16, e.Message);
            else if (m.Groups[1].Value == "table") w.Error(208, 16, $"Invalid object name '{m.Groups[2].Value}'.");
            else w.Error(207, 16, $"Invalid column name '{m.Groups[2].Value}'.");
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            w.Error(245, 16, "Conversion failed: " + e.Message);
        }
        catch (Exception e) when (!(e is IOException))
        {
            w.Error(102, 15, "Incorrect syntax or statement the stand-in does not take: " + e.Message);
        }
        if (isRpc)
        {
            // a USE inside sp_executesql lasts for that call only
            if (Db != old && Server.Find(old) != null) try { UseDb(old, Db); } catch (SqlErr) { }
            if (ok) { w.B(0x79); w.I32(0); }
            w.Done(0xFE, ok ? 0 : 2, 0xE0, 0);
        }
        else if (ok) w.Final();
        else w.Done(0xFD, 2, 0, 0);
    }

    int Skip(int i)
    {
        if (i >= stmts.Count) return i;
        int j = i + 1;
        if (Is(stmts[i][0], "if")) { j = Skip(j); if (j < stmts.Count && Is(stmts[j][0], "else")) j = Skip(j + 1); }
        return j;
    }

    int Exec(int i)
    {
        if (i >= stmts.Count) throw new SqlErr(102, "Incorrect syntax near the end of the batch.");
        var s = stmts[i];
        string k = s[0].S.ToLowerInvariant();
        if (k == "if")
        {
            bool c = Convert.ToInt64(Scalar("select case when " + Render(s, 1) + " then 1 else 0 end", s)) == 1;
            int j = c ? Exec(i + 1) : Skip(i + 1);
            if (j < stmts.Count && Is(stmts[j][0], "else")) j = c ? Skip(j + 1) : Exec(j + 1);
            return j;
        }
        bool db = s.Count > 1 && Is(s[1], "database");
        switch (k)
        {
            case "else": throw new SqlErr(156, "Incorrect syntax near the keyword 'else'.");
            case "use": UseDb(Val(s[1]), Db); break;
            case "kill": Kill(int.Parse(s[1].S)); break;
            case "create" when db: CreateDb(s); break;
            case "drop" when db: DropDb(Val(s[2])); break;
            case "backup": Backup(s); break;
            case "restore": Restore(s); break;
            case "dbcc": Shrink(s); break;
            case "exec": case "execute": Proc(s, 1, null); return i + 1;
            case "insert" when s.FindIndex(t => Is(t, "exec") || Is(t, "execute")) is int x && x > 0:
                Proc(s, x + 1, Render(s.GetRange(1, x - 1), Is(s[1], "into") ? 1 : 0));
                return i + 1;
            default: Query(s, k); return i + 1;
        }
        Done(-1, 0);
        return i + 1;
    }

    void Done(long count, int cmd) => w.Done(rpc ? 0xFF : 0xFD, count >= 0 ? 0x11 : 0x01, cmd, Math.Max(count, 0));

    string Val(Tok t)
    {
        if (t.K != 'p') return t.S;
        if (!prm.TryGetValue(t.S, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{t.S}\".");
        return Convert.ToString(v, Inv);
    }

    // T-SQL tokens as SQLite text
    string Render(List<Tok> s, int from)
    {
        var sb = new StringBuilder();
        for (int i = from; i < s.Count; i++)
        {
            var t = s[i];
            string lw = t.S.ToLowerInvariant(), o = t.S;
            if (t.K == 'w' && (lw == "master" || lw == "dbo") && Op(s, i + 1, ".")) { i++; if (Op(s, i + 1, ".")) i++; continue; }
            if (Op(s, i, "(") && i + 2 < s.Count && Is(s[i + 1], "max") && Op(s, i + 2, ")")) { i += 2; continue; } // nvarchar(max)
            if (t.K == 'p' && lw == "@@spid") o = Spid.ToString();
            else if (t.K == 's') o = "'" + t.S.Replace("'", "''") + "'";
            else if (t.K == 'q') o = "\"" + t.S.Replace("\"", "\"\"") + "\"";
            else if (t.K != 'w') { }
            else if (lw == "delete" && !(i + 1 < s.Count && Is(s[i + 1], "from"))) o = "delete from";
            else if (lw == "truncate" && i + 1 < s.Count && Is(s[i + 1], "table")) { o = "delete from"; i++; }
            else if (lw == "identity")
            {
                if (sb.ToString().EndsWith("int ", StringComparison.OrdinalIgnoreCase)) sb.Length -= 4;
                o = "integer primary key autoincrement";
                if (Op(s, i + 1, "(")) while (!Op(s, i, ")")) i++;
            }
            sb.Append(o).Append(' ');
        }
        return sb.ToString();
    }

    SqliteCommand Cmd(string sql, List<Tok> s)
    {
        if (s.Any(t => t.K == 'w' && t.S.ToLowerInvariant() is "sysprocesses" or "sysdatabases" or "sysobjects" or "object_id")) Refresh();
        var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var t in s.Where(t => t.K == 'p' && !t.S.Equals("@@spid", StringComparison.OrdinalIgnoreCase)).Select(t => t.S).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            if (!prm.TryGetValue(t, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{t}\".");
            cmd.Parameters.AddWithValue(t, v ?? DBNull.Value);
        }
        return cmd;
    }

    object Scalar(string sql, List<Tok> s) { using var c = Cmd(sql, s); return c.ExecuteScalar(); }
    void Exec(string sql) { using var c = conn.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

    void Query(List<Tok> s, string k)
    {
        using var cmd = Cmd(Render(s, 0), s);
        using var rd = cmd.ExecuteReader();
        if (rd.FieldCount == 0)
        {
            int cmdNo = k switch { "insert" => 0xC3, "update" => 0xC5, "delete" => 0xC4, _ => -1 };
            Done(cmdNo < 0 ? -1 : rd.RecordsAffected, Math.Max(cmdNo, 0));
            return;
        }
        var decl = new string[rd.FieldCount];
        for (int i = 0; i < decl.Length; i++)
            try { decl[i] = rd.GetDataTypeName(i).ToLowerInvariant(); } catch (Exception) { decl[i] = ""; }
        var rows = new List<object[]>();
        while (rd.Read()) { var v = new object[rd.FieldCount]; rd.GetValues(v); rows.Add(v); }
        var cols = new List<Col>();
        for (int i = 0; i < decl.Length; i++) cols.Add(Typed(rd.GetName(i), decl[i], rows, i));
        w.Table(cols, rows);
        Done(rows.Count, 0xC1);
    }

    // the column's SQL Server type from its declared type, else from its values; values converted to it
    static Col Typed(string name, string d, List<object[]> rows, int i)
    {
        var c = new Col { Name = name.Contains(' ') || name.Contains('(') || !char.IsLetter(name[0]) && name[0] != '_' ? "" : name };
        var vals = rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList();
        c.T = d.Contains("smallint") ? 's' : d.Contains("tinyint") ? 't' : d.Contains("bigint") ? 'l' : d.Contains("int") ? 'i'
            : d == "bit" ? 'b' : d.Contains("date") || d.Contains("time") ? 'd' : d.Contains("dec") || d.Contains("num") || d.Contains("money") ? 'm'
            : d.Contains("float") || d.Contains("real") || d.Contains("doub") ? 'f' : d.Contains("char") || d.Contains("text") ? 'n'
            : d.Contains("bin") || d.Contains("blob") || d.Contains("image") ? 'x' : ' ';
        if (c.T == ' ' || c.T == 'x' && (d == "blob" || vals.Any(v => !(v is byte[]))))
            c.T = vals.Count == 0 || vals.All(v => v is long) ? 'i' : vals.All(v => v is long || v is double) ? 'f' : vals.All(v => v is byte[]) ? 'x' : 'n';
        if (c.T == 'i' && vals.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue))) c.T = 'l';
        foreach (var r in rows)
        {
            object v = r[i];
            if (v is DBNull) continue;
            r[i] = c.T switch
            {
                'i' => Convert.ToInt32(v, Inv), 's' => Convert.ToInt16(v, Inv), 't' => Convert.ToByte(v, Inv), 'l' => Convert.ToInt64(v, Inv),
                'b' => Convert.ToInt64(v, Inv) != 0, 'f' => Convert.ToDouble(v, Inv), 'm' => Convert.ToDecimal(v, Inv),
                'd' => DateTime.Parse(Convert.ToString(v, Inv), Inv), 'x' => v,
                _ => v is byte[] b ? Convert.ToHexString(b) : Convert.ToString(v, Inv),
            };
            if (r[i] is decimal m) c.Scale = Math.Max(c.Scale, (byte)(decimal.GetBits(m)[3] >> 16 & 0xFF));
            c.Max |= r[i] is string str && str.Length > 4000 || r[i] is byte[] bb && bb.Length > 8000;
        }
        return c;
    }

    SqliteConnection Open(string file)
    {
        var c = new SqliteConnection($"Data Source={file};Pooling=False;Default Timeout=10");
        c.Open();
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = @"create temp table sysprocesses(spid smallint, dbid smallint, status nchar(30) collate rtrim, hostname nchar(128) collate rtrim,
program_name nchar(128) collate rtrim, hostprocess nchar(10) collate rtrim, loginame nchar(128) collate rtrim, net_address nchar(12) collate rtrim,
net_library nchar(12) collate rtrim, login_time datetime);
create temp table sysdatabases(dbid smallint, name nvarchar(128) collate nocase, filename nvarchar(260));
create temp table sysobjects(id int, name nvarchar(128) collate nocase, xtype nchar(2) collate rtrim, type nchar(2) collate rtrim);";
            cmd.ExecuteNonQuery();
        }
        c.CreateFunction("db_id", (string n) => n == null ? null : (long?)Server.Find(n)?.Id);
        c.CreateFunction("db_id", () => (long)Server.Find(Db).Id);
        c.CreateFunction("db_name", () => Db);
        c.CreateFunction("object_id", (string n) =>
        {
            n = (n ?? "").Replace("[", "").Replace("]", "");
            if (n.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) n = n.Substring(4);
            return objs.TryGetValue(n, out var o) ? o.Id : (long?)null;
        });
        c.CreateFunction("objectproperty", (long? id, string p) =>
            p == null || id == null ? null : (long?)(objs.Values.Any(o => o.Id == id && o.Type == (p.ToLowerInvariant() == "isusertable" ? "U" : p.ToLowerInvariant() == "isview" ? "V" : "")) ? 1 : 0));
        return c;
    }

    // fills the temp system tables from the live sessions, the catalog and this database's schema
    void Refresh()
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = @"delete from temp.sysprocesses; delete from temp.sysdatabases; delete from temp.sysobjects;
insert into temp.sysobjects select rowid, name, case type when 'table' then 'U' else 'V' end, case type when 'table' then 'U' else 'V' end
from main.sqlite_master where type in ('table', 'view') and name not like 'sqlite%'";
        cmd.ExecuteNonQuery();
        string sql = "";
        lock (Server.Lock)
        {
            foreach (var s in Server.Sessions.Values)
            {
                string v = string.Join(",", new object[] { s.Spid, Server.Find(s.Db)?.Id ?? 0, Lit(s == this ? "runnable" : "sleeping", 30), Lit(s.Host, 128), Lit(s.App, 128), Lit(s.Pid, 10),
                    Lit(s.Login, 128), Lit(s.Addr, 12), Lit("TCP/IP", 12), Lit(s.LoginTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), 0) });
                sql += $"insert into temp.sysprocesses values({v});";
            }
            foreach (var d in Server.Dbs) sql += $"insert into temp.sysdatabases values({d.Id},{Lit(d.Name, 0)},{Lit(d.File, 0)});";
        }
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
        objs.Clear();
        cmd.CommandText = "select id, name, xtype from temp.sysobjects";
        using var rd = cmd.ExecuteReader();
        while (rd.Read()) objs[rd.GetString(1)] = (rd.GetInt64(0), rd.GetString(2));
    }

    static string Lit(string s, int pad) => "'" + s.PadRight(pad).Replace("'", "''") + "'";

    void UseDb(string name, string envOld)
    {
        var d = Server.Find(name) ?? throw new SqlErr(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        if (conn == null || !d.Name.Equals(Db, StringComparison.OrdinalIgnoreCase))
        {
            if (inTran) throw new SqlErr(50000, "The stand-in cannot change the database inside a transaction.");
            var c = Open(d.File);
            conn?.Dispose();
            conn = c;
        }
        Db = d.Name;
        if (envOld != null) w.Env(1, Db, envOld);
    }

    void Kill(int spid)
    {
        Session s;
        lock (Server.Lock)
        {
            if (spid == Spid) throw new SqlErr(6104, "Cannot use KILL to kill your own process.");
            if (!Server.Sessions.Remove(spid, out s)) throw new SqlErr(6106, $"Process ID {spid} is not an active process ID.");
        }
        s.Close();
        s.Exited.Wait(5000);
    }

    static bool InUse(string db)
    {
        lock (Server.Lock) return Server.Sessions.Values.Any(s => s.Db.Equals(db, StringComparison.OrdinalIgnoreCase));
    }

    DbInfo Need(string name) => Server.Find(name) ?? throw new SqlErr(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");

    // value following "word =" (filename=..., disk=...) or "move x to y"
    List<string> Args(List<Tok> s, string word, int skip)
    {
        var r = new List<string>();
        for (int i = 0; i + skip < s.Count; i++)
            if (Is(s[i], word)) r.Add(Val(s[i + skip]));
        return r;
    }

    void CreateDb(List<Tok> s)
    {
        string name = Val(s[2]);
        if (Server.Find(name) != null) throw new SqlErr(1801, $"Database '{name}' already exists. Choose a different database name.");
        var files = Args(s, "filename", 2).Select(Server.MapPath).ToList();
        if (files.Count == 0) files.Add(Path.Combine(Server.Dir, name + ".mdf"));
        if (File.Exists(files[0])) throw new SqlErr(5170, $"Cannot create file '{files[0]}' because it already exists. Change the file path or the file name, and retry the operation.");
        foreach (var f in files) NeedDir(f, 5133);
        foreach (var f in files) File.Create(f).Dispose();
        Server.Register(name, files[0]);
    }

    void DropDb(string name)
    {
        var d = Server.Find(name) ?? throw new SqlErr(3701, $"Cannot drop the database '{name}', because it does not exist or you do not have permission.");
        if (d.Id == 1) throw new SqlErr(3708, "Cannot drop the database 'master' because it is a system database.");
        if (InUse(d.Name)) throw new SqlErr(3702, $"Cannot drop database \"{d.Name}\" because it is currently in use.");
        Server.Unregister(d);
        File.Delete(d.File);
    }

    // like SQL Server, files go only into folders that exist
    static void NeedDir(string f, int num)
    {
        if (Directory.Exists(Path.GetDirectoryName(f))) return;
        throw new SqlErr(num, num == 3201 ? $"Cannot open backup device '{f}'. Operating system error 3(The system cannot find the path specified.)."
            : $"Directory lookup for the file \"{f}\" failed with the operating system error 3(The system cannot find the path specified.).");
    }

    static void Copy(string src, string dst)
    {
        File.Delete(dst);
        using var a = new SqliteConnection($"Data Source={src};Pooling=False");
        using var b = new SqliteConnection($"Data Source={dst};Pooling=False");
        a.Open(); b.Open();
        a.BackupDatabase(b);
    }

    void Backup(List<Tok> s)
    {
        var d = Need(Val(s[2]));
        if (inTran) throw new SqlErr(3021, "Cannot perform a backup or restore operation within a transaction.");
        string dst = Server.MapPath(Args(s, "disk", 2).FirstOrDefault() ?? throw new SqlErr(102, "Incorrect syntax near 'database'."));
        NeedDir(dst, 3201);
        Copy(d.File, dst);
    }

    void Restore(List<Tok> s)
    {
        string name = Val(s[2]);
        if (inTran) throw new SqlErr(3021, "Cannot perform a backup or restore operation within a transaction.");
        string src = Server.MapPath(Args(s, "disk", 2).FirstOrDefault() ?? throw new SqlErr(102, "Incorrect syntax near 'database'."));
        if (!File.Exists(src)) throw new SqlErr(3201, $"Cannot open backup device '{src}'. Operating system error 2(The system cannot find the file specified.).");
        var d = Server.Find(name);
        if (d != null && InUse(d.Name)) throw new SqlErr(3101, "Exclusive access could not be obtained because the database is in use.");
        var moves = Args(s, "move", 3).Select(Server.MapPath).ToList();
        string data = moves.FirstOrDefault(f => !f.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase)) ?? d?.File ?? Path.Combine(Server.Dir, name + ".mdf");
        foreach (var f in moves.Append(data)) NeedDir(f, 5133);
        foreach (var f in moves.Where(f => f != data)) File.Create(f).Dispose();
        Copy(src, data);
        if (d != null && d.File != data) File.Delete(d.File);
        Server.Register(name, data);
    }

    void Shrink(List<Tok> s)
    {
        if (!Is(s[1], "shrinkdatabase") || !Op(s, 2, "(")) throw new SqlErr(2526, "Incorrect DBCC statement. Check the documentation for the correct DBCC syntax and options.");
        var d = Server.Find(Val(s[3])) ?? throw new SqlErr(2520, $"Could not find database '{Val(s[3])}'. The database either does not exist, or was dropped before a statement tried to use it.");
        if (d.Name == Db) { Exec("VACUUM"); return; }
        using var c = new SqliteConnection($"Data Source={d.File};Pooling=False");
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "VACUUM";
        cmd.ExecuteNonQuery();
    }

    // EXEC [master.dbo.]proc args; into: the INSERT target taking the rows
    void Proc(List<Tok> s, int i, string into)
    {
        string name = "";
        for (; i < s.Count && (s[i].K == 'w' || s[i].K == 'q' || Op(s, i, ".")); i++) name = s[i].S;
        var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int n = 0; i < s.Count; i++)
        {
            if (Op(s, i, ",")) continue;
            if (s[i].K == 'p' && Op(s, i + 1, "=")) { args[s[i].S] = Val(s[i + 2]); i += 2; }
            else args["#" + n++] = Val(s[i]);
        }
        string A(string key, string pos) => args.TryGetValue(key, out var v) || args.TryGetValue(pos, out v) ? v : throw new SqlErr(201, $"Procedure '{name}' expects parameter '{key}', which was not supplied.");
        switch (name.ToLowerInvariant())
        {
            case "xp_cmdshell":
                var rows = Shell(A("@command_string", "#0"));
                if (into == null)
                {
                    w.Table(new List<Col> { new Col { Name = "output", T = 'n' } }, rows.Select(r => new object[] { r }).ToList());
                    Done(rows.Count, 0xC1);
                    return;
                }
                foreach (var r in rows)
                {
                    using var cmd = conn.CreateCommand();
                    cmd.CommandText = $"insert into {into} values (@v)";
                    cmd.Parameters.AddWithValue("@v", (object)r ?? DBNull.Value);
                    cmd.ExecuteNonQuery();
                }
                Done(rows.Count, 0xC3);
                return;
            case "sp_attach_db":
                string db = A("@dbname", "#0"), file = Server.MapPath(A("@filename1", "#1"));
                if (Server.Find(db) != null) throw new SqlErr(1801, $"Database '{db}' already exists. Choose a different database name.");
                if (!File.Exists(file)) throw new SqlErr(5120, $"Unable to open the physical file \"{file}\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
                Server.Register(db, file);
                Done(-1, 0);
                return;
        }
        throw new SqlErr(2812, $"Could not find stored procedure '{name}'.");
    }

    // xp_cmdshell: one row a line of output, then a NULL row
    static List<string> Shell(string command)
    {
        var psi = new ProcessStartInfo("/bin/sh") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        psi.ArgumentList.Add("-c");
        psi.ArgumentList.Add(command);
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        string text = p.StandardOutput.ReadToEnd() + err.Result;
        p.WaitForExit();
        var lines = text.Split('\n').Select(l => l.TrimEnd('\r')).ToList<string>();
        if (lines[lines.Count - 1] == "") lines.RemoveAt(lines.Count - 1);
        lines.Add(null);
        return lines;
    }
}
