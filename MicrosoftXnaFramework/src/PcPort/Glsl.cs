/*
 * Translates GLSL ES shader text into GLSL 120 text, inferring value types along the way so that
 * mismatched vector sizes, int/float mixes and constructor arguments can be patched. Lex turns the
 * source into a flat token list, dropping comments and some directives. Translator then walks the
 * tokens once with a recursive-descent parser and writes output into a single StringBuilder as
 * each declaration or statement finishes. Expressions become small typed trees that are rewritten
 * (swizzles, conversion calls, trimmed arguments) before being emitted. A stack of scope tables
 * and a function table, filled as declarations are read, supply the types, so a function is only
 * known to calls that come after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Xna.Framework.PcPort;

/// <summary>
/// GLSL ES source → desktop GLSL 120, with light type inference used to fix up
/// vector sizes and scalar kinds.
/// </summary>
public static class Glsl
{
    /// <summary>
    /// Each call builds a fresh Translator, so no state carries over between shaders; malformed or
    /// unsupported input surfaces as a FormatException from the parser.
    /// </summary>
    public static string Translate(string es, bool fragment)
    {
        var t = new Translator(es, fragment);
        return t.Run();
    }

    // --- lexer -------------------------------------------------------------

    private enum TK { Id, Num, Op, Pre, End }

    /// <summary>
    /// For Pre tokens S holds the whole trimmed directive line; the End token carries an empty
    /// string.
    /// </summary>
    private readonly struct Tok
    {
        public readonly TK K;
        public readonly string S;
        public Tok(TK k, string s) { K = k; S = s; }
        public override string ToString() => S;
    }

    /// <summary>
    /// Single left-to-right scan that emits identifiers, numbers, operators and kept preprocessor
    /// lines, and always ends with one End token.
    /// </summary>
    private static List<Tok> Lex(string src)
    {
        var toks = new List<Tok>();
        int i = 0, n = src.Length;
        // Reset only by a newline, so a '#' counts as a directive only when nothing but whitespace
        // or comments precedes it on its line; any other '#' falls through to the operator path.
        bool last = true; // at start of a new (logical) line, #directive is alone

        while (i < n)
        {
            char c = src[i];
            if (c == '\n') { last = true; i++; continue; }
            if (char.IsWhiteSpace(c)) { i++; continue; }
            // The scan stops on the newline without consuming it, so the next iteration still sees
            // it and sets last.
            if (c == '/' && i + 1 < n && src[i + 1] == '/')
            {
                while (i < n && src[i] != '\n') i++;
                continue;
            }
            if (c == '/' && i + 1 < n && src[i + 1] == '*')
            {
                int end = src.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
                // An unterminated block comment swallows the rest of the input.
                i = end < 0 ? n : end + 2;
                continue;
            }
            if (c == '#' && last)
            {
                int end = src.IndexOf('\n', i);
                if (end < 0) end = n;
                string dir = src.Substring(i, end - i).Trim();
                if (!dir.StartsWith("#version") && !dir.StartsWith("#extension") &&
                    !dir.StartsWith("#pragma") && !dir.StartsWith("#line"))
                    toks.Add(new Tok(TK.Pre, dir));
                // Leaves i on the newline so the next iteration marks the start of a new line.
                i = end;
                continue;
            }
            last = false;

            if (char.IsLetter(c) || c == '_')
            {
                int s = i;
                while (i < n && (char.IsLetterOrDigit(src[i]) || src[i] == '_')) i++;
                toks.Add(new Tok(TK.Id, src.Substring(s, i - s)));
                continue;
            }
            // A number starts with a digit or with a dot followed by a digit.
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(src[i + 1])))
            {
                int s = i;
                while (i < n && (char.IsDigit(src[i]) || src[i] == '.')) i++;
                if (i < n && (src[i] == 'e' || src[i] == 'E'))
                {
                    i++;
                    if (i < n && (src[i] == '+' || src[i] == '-')) i++;
                    while (i < n && char.IsDigit(src[i])) i++;
                }
                string num = src.Substring(s, i - s);
                // A trailing f suffix is consumed but left out of the token text.
                if (i < n && (src[i] == 'f' || src[i] == 'F')) i++;
                // Pads a bare leading or trailing dot, so ".5f" becomes "0.5" and "1." becomes
                // "1.0"; the dot is kept so Primary still types them as float.
                if (num.StartsWith(".")) num = "0" + num;
                if (num.EndsWith(".")) num += "0";
                toks.Add(new Tok(TK.Num, num));
                continue;
            }

            // Longest match wins: three-character operators are tried first, then two-character
            // ones, and anything else becomes a single-character operator.
            string[] three = { "<<=", ">>=" };
            string[] two = { "++", "--", "+=", "-=", "*=", "/=", "==", "!=", "<=", ">=", "&&", "||", "^^" };
            string op = null;
            foreach (var o in three)
                if (string.CompareOrdinal(src, i, o, 0, 3) == 0) { op = o; break; }
            if (op == null)
                foreach (var o in two)
                    if (i + 1 < n && string.CompareOrdinal(src, i, o, 0, 2) == 0) { op = o; break; }
            if (op == null) op = c.ToString();
            toks.Add(new Tok(TK.Op, op));
            i += op.Length;
        }
        // The End sentinel lets Peek clamp any lookahead to it instead of running past the list.
        toks.Add(new Tok(TK.End, ""));
        return toks;
    }

    // --- types & expressions ----------------------------------------------

    /// <summary>Scalar/vector/matrix/sampler type.</summary>
    private sealed class Ty
    {
        public readonly string Name;
        /// <summary>
        /// Matrices store their dimension n (3 for mat3), not their component count.
        /// </summary>
        public readonly int Size;   // void/sampler=0, scalar=1, vector=n, matrix=n
        public readonly char Kind;  // f, i, b, m(at), s(ampler), v(oid)

        private Ty(string n, int s, char k) { Name = n; Size = s; Kind = k; }

        /// <summary>
        /// One shared instance per type name, built once by the static constructor.
        /// </summary>
        public static readonly Dictionary<string, Ty> All = new();
        static Ty()
        {
            void A(string n, int s, char k) => All[n] = new Ty(n, s, k);
            A("void", 0, 'v');
            A("float", 1, 'f'); A("int", 1, 'i'); A("bool", 1, 'b');
            for (int n = 2; n <= 4; n++)
            {
                A("vec" + n, n, 'f'); A("ivec" + n, n, 'i'); A("bvec" + n, n, 'b');
                A("mat" + n, n, 'm');
            }
            A("sampler2D", 0, 's'); A("samplerCube", 0, 's');
        }
        /// <summary>
        /// Unknown names give null, and a null Ty is treated everywhere else as an unknown type
        /// that disables fix-ups.
        /// </summary>
        public static Ty Get(string n) => All.TryGetValue(n, out var t) ? t : null;
        /// <summary>ivec/bvec/vec of size n, or scalar for n==1.</summary>
        public static Ty Vec(char k, int n) => n == 1
            ? Get(k switch { 'i' => "int", 'f' => "float", _ => "bool" })
            : Get((k switch { 'i' => "ivec", 'f' => "vec", _ => "bvec" }) + n);
        public static Ty Float => Get("float");
        /// <summary>
        /// Matrices map to float vectors, so a mat3 column is WithSize(3) = vec3; a size above 4
        /// finds no type and gives null.
        /// </summary>
        public Ty WithSize(int n) => Vec(Kind == 'm' ? 'f' : Kind, n);
        public bool IsVec => (Kind == 'f' || Kind == 'i' || Kind == 'b') && Size > 1;
        public bool IsScalar => (Kind == 'f' || Kind == 'i' || Kind == 'b') && Size == 1;
        public bool IsMat => Kind == 'm';
        public override string ToString() => Name;
    }

    /// <summary>
    /// T is the inferred type or null when unknown. Emit rebuilds text from the tree, so source
    /// grouping survives only through ExParen nodes.
    /// </summary>
    private abstract class Ex { public Ty T; public abstract string Emit(); }
    private sealed class ExId : Ex { public string N; public override string Emit() => N; }
    private sealed class ExNum : Ex { public string V; public override string Emit() => V; }
    private sealed class ExParen : Ex { public Ex E; public override string Emit() => "(" + E.Emit() + ")"; }
    private sealed class ExUn : Ex { public string Op; public Ex E; public bool Post; public override string Emit() => Post ? E.Emit() + Op : Op + E.Emit(); }
    /// <summary>
    /// Also used for assignments and the comma operator.
    /// </summary>
    private sealed class ExBin : Ex { public string Op; public Ex L, R; public override string Emit() => L.Emit() + " " + Op + " " + R.Emit(); }
    private sealed class ExTern : Ex { public Ex C, A, B; public override string Emit() => C.Emit() + " ? " + A.Emit() + " : " + B.Emit(); }
    private sealed class ExCall : Ex { public string F; public List<Ex> A = new(); public override string Emit() => F + "(" + string.Join(", ", A.Select(a => a.Emit())) + ")"; }
    private sealed class ExIdx : Ex { public Ex E, I; public override string Emit() => E.Emit() + "[" + I.Emit() + "]"; }
    private sealed class ExMem : Ex { public Ex E; public string M; public override string Emit() => E.Emit() + "." + M; }

    // --- parser / translator ----------------------------------------------

    private sealed class Translator
    {
        /// <summary>
        /// Token list from Lex; _p is the read cursor into it.
        /// </summary>
        private readonly List<Tok> _t;
        private int _p;
        /// <summary>
        /// Output is appended as parsing proceeds, so statement order in the output matches the
        /// source.
        /// </summary>
        private readonly StringBuilder _o = new();
        private readonly bool _frag;
        /// <summary>
        /// Leading words skipped before a type; only some of them are written back out.
        /// </summary>
        private static readonly HashSet<string> Qual = new()
        {
            "uniform", "attribute", "varying", "const", "in", "out", "inout",
            "lowp", "mediump", "highp", "invariant", "precision"
        };
        /// <summary>
        /// Index 0 binds loosest. Bin uses the index to pick a typing rule: 0 to 2 logical, 3
        /// equality, 4 relational, 5 additive, 6 multiplicative.
        /// </summary>
        private static readonly string[][] Levels = {
            new[] { "||" }, new[] { "^^" }, new[] { "&&" },
            new[] { "==", "!=" }, new[] { "<", ">", "<=", ">=" },
            new[] { "+", "-" }, new[] { "*", "/", "%" },
        };

        /// <summary>
        /// Innermost scope is last. Index 0 holds the built-ins and every global declaration; the
        /// flag marks arrays so indexing keeps the element type.
        /// </summary>
        private readonly List<Dictionary<string, (Ty T, bool Arr)>> _scopes = new();
        /// <summary>
        /// Keyed by name only, so a later prototype or definition replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, (Ty Ret, List<Ty> Params)> _funcs = new();
        /// <summary>
        /// Return type of the function whose body is being parsed; return statements coerce to it.
        /// </summary>
        private Ty _ret;

        public Translator(string src, bool frag)
        {
            _t = Lex(src);
            _frag = frag;
            // gl_FragData is flagged as an array so gl_FragData[i] stays vec4.
            _scopes.Add(new Dictionary<string, (Ty, bool)>
            {
                // built-ins
                ["gl_Position"] = (Ty.Get("vec4"), false),
                ["gl_FragColor"] = (Ty.Get("vec4"), false),
                ["gl_FragCoord"] = (Ty.Get("vec4"), false),
                ["gl_PointSize"] = (Ty.Float, false),
                ["gl_PointCoord"] = (Ty.Get("vec2"), false),
                ["gl_FrontFacing"] = (Ty.Get("bool"), false),
                ["gl_FragData"] = (Ty.Get("vec4"), true),
            });
        }

        /// <summary>
        /// Clamped to the End token so lookahead past the end is harmless.
        /// </summary>
        private Tok Peek(int o = 0) => _t[Math.Min(_p + o, _t.Count - 1)];
        private Tok Next() => _t[_p++];
        /// <summary>
        /// Directive tokens never match a punctuation or keyword check.
        /// </summary>
        private bool Is(string s, int o = 0) => Peek(o).S == s && Peek(o).K != TK.Pre;
        private void Expect(string s)
        {
            // Reports the expected text, the token found and the cursor index.
            if (!Is(s)) throw new System.FormatException($"expected '{s}' near '{Peek()}' (token {_p})");
            _p++;
        }

        // --- top level ---

        public string Run()
        {
            // The three precision words become empty macros, so any that still reach the output,
            // for example inside copied directives, expand to nothing.
            _o.Append("#version 120\n#define lowp\n#define mediump\n#define highp\n");
            while (Peek().K != TK.End)
            {
                // Top-level directives are copied verbatim in source order between declarations.
                if (Peek().K == TK.Pre)
                {
                    _o.Append(Next().S).Append('\n');
                    continue;
                }
                TopLevel();
            }
            return _o.ToString();
        }

        private void TopLevel()
        {
            // Precision statements are skipped up to and including their semicolon and produce no
            // output.
            if (Is("precision"))
            {
                while (!Is(";")) _p++; _p++;
                return;
            }
            var quals = new List<string>();
            while (Peek().K == TK.Id && Qual.Contains(Peek().S)) quals.Add(Next().S);
            if (Is("struct")) throw new System.FormatException("struct not supported");
            // TypeName maps the bare name sampler to sampler2D.
            string typeName = Next().S;
            var ty = TypeName(typeName) ?? throw new System.FormatException("unknown type " + typeName);
            string name = Next().S;

            // A parenthesis after the name marks a function prototype or definition.
            if (Is("("))
            {
                _p++;
                var ps = new List<(string Q, Ty T, string N, bool Arr)>();
                while (!Is(")"))
                {
                    var pq = new List<string>();
                    while (Peek().K == TK.Id && Qual.Contains(Peek().S)) pq.Add(Next().S);
                    var pt = TypeName(Next().S);
                    // Handles f(void): the loop ends and no parameter is recorded.
                    if (pt.Kind == 'v' && Is(")")) break;
                    // Prototypes may omit parameter names, recorded as an empty string.
                    string pn = Peek().K == TK.Id ? Next().S : "";
                    bool arr = false;
                    // Array parameter sizes are skipped and emitted as an unsized [].
                    if (Is("["))
                    {
                        while (!Is("]")) _p++; _p++; arr = true;
                    }
                    // Only in, out, inout and const are kept; precision qualifiers are dropped
                    // from parameters.
                    ps.Add((string.Join(" ", pq.Where(q => q == "in" || q == "out" || q == "inout" || q == "const")), pt, pn, arr));
                    if (Is(",")) _p++;
                }
                Expect(")");
                // Registered before the body is parsed so calls appearing later can coerce
                // arguments to these parameter types.
                _funcs[name] = (ty, ps.Select(p => p.T).ToList());

                _o.Append(ty.Name).Append(' ').Append(name).Append('(');
                _o.Append(string.Join(", ", ps.Select(p =>
                    (p.Q.Length > 0 ? p.Q + " " : "") + p.T.Name + (p.N.Length > 0 ? " " + p.N : "") +
                    (p.Arr ? "[]" : "")))).Append(')');

                // A prototype ends here with no scope or body.
                if (Is(";")) { _p++; _o.Append(";\n"); return; }

                // Parameters get their own scope; Block then pushes a further scope for the body,
                // and both are popped before the next top-level item.
                _scopes.Add(new());
                foreach (var p in ps)
                    if (p.N.Length > 0) Declare(p.N, p.T, p.Arr);
                _ret = ty;
                _o.Append('\n');
                Block(0);
                _scopes.RemoveAt(_scopes.Count - 1);
                _o.Append('\n');
                return;
            }

            // global declaration (varyings, uniforms, constants)
            var qs = quals.Where(q => q != "lowp" && q != "mediump" && q != "highp" && q != "precision").ToList();
            // Storage qualifiers are kept and precision words dropped.
            _o.Append(qs.Count > 0 ? string.Join(" ", qs) + " " : "").Append(ty.Name).Append(' ');
            Declarators(ty, name, 0);
            _o.Append(";\n");
            // The semicolon is checked after output is written; the output does not depend on that
            // order.
            Expect(";");
        }

        /// <summary>after the first declarator name has been read;
        /// reads "name [dim] [= expr]" entries separated by commas — GLSL allows any number.</summary>
        private void Declarators(Ty ty, string first, int indent)
        {
            // Each name is declared in the current scope before its initializer is parsed.
            string name = first;
            while (true)
            {
                bool arr = false;
                string dim = "";
                if (Is("["))
                {
                    _p++;
                    // The array size expression is emitted as written, with no fix-up.
                    var sz = Expr();
                    dim = "[" + sz.Emit() + "]";
                    Expect("]");
                    arr = true;
                }
                Declare(name, ty, arr);
                _o.Append(name).Append(dim);
                if (Is("="))
                {
                    _p++;
                    var init = Assign();
                    // The initializer is adjusted to the declared type: vec3 c = texture2D(t, uv)
                    // becomes texture2D(t, uv).xyz, and float f = 1 becomes float(1).
                    init = Coerce(init, ty);
                    _o.Append(" = ").Append(init.Emit());
                }
                if (!Is(",")) break;
                _p++;
                _o.Append(", ");
                // After a comma the next token is taken as the next declarator name.
                name = Next().S;
            }
        }

        private void Ind(int n) => _o.Append(new string('\t', n));

        private void Block(int ind)
        {
            // Each block opens a scope; its statements are indented one level deeper than the
            // braces.
            Expect("{");
            Ind(ind); _o.Append("{\n");
            _scopes.Add(new());
            while (!Is("}")) Statement(ind + 1);
            // Consumes the closing brace.
            _p++;
            _scopes.RemoveAt(_scopes.Count - 1);
            Ind(ind); _o.Append("}\n");
        }

        private void Statement(int ind)
        {
            // Directives inside function bodies are copied without indentation.
            if (Peek().K == TK.Pre)
            {
                _o.Append(Next().S).Append('\n');
                return;
            }
            if (Is("{")) { Block(ind); return; }
            if (Is(";")) { _p++; return; }
            if (Is("if"))
            {
                _p++; Expect("(");
                var c = Expr(); Expect(")");
                Ind(ind); _o.Append("if (").Append(c.Emit()).Append(")\n");
                Sub(ind);
                // The else is checked right after the then-branch, so it binds to the nearest if.
                if (Is("else")) { _p++; Ind(ind); _o.Append("else\n"); Sub(ind); }
                return;
            }
            if (Is("for"))
            {
                _p++; Expect("(");
                // Scope for a loop variable, popped after the loop body.
                _scopes.Add(new());
                // Declarators writes straight into _o, so the init clause is written, cut out as
                // initS, and _o is rolled back before the for header is emitted.
                int save = _o.Length;
                if (IsTypeTok() || (Peek().K == TK.Id && Qual.Contains(Peek().S)))
                {
                    while (Peek().K == TK.Id && Qual.Contains(Peek().S)) _p++;

                    var ty = TypeName(Next().S);
                    var first = Next().S;
                    _o.Append(ty.Name).Append(' ');
                    Declarators(ty, first, 0);
                }
                else if (!Is(";")) _o.Append(Expr().Emit());
                string initS = _o.ToString(save, _o.Length - save);
                _o.Length = save;

                Expect(";");
                // Condition and step may be empty, giving for(init; ; ) forms.
                string cond = Is(";") ? "" : Expr().Emit();
                Expect(";");
                string step = Is(")") ? "" : Expr().Emit();
                Expect(")");
                Ind(ind);
                _o.Append("for (").Append(initS).Append("; ").Append(cond).Append("; ").Append(step).Append(")\n");
                Sub(ind);
                _scopes.RemoveAt(_scopes.Count - 1);
                return;
            }
            if (Is("while"))
            {
                _p++; Expect("(");
                var c = Expr(); Expect(")");
                Ind(ind); _o.Append("while (").Append(c.Emit()).Append(")\n");
                Sub(ind);
                return;
            }
            if (Is("return"))
            {
                _p++;
                Ind(ind); _o.Append("return");
                if (!Is(";"))
                {
                    // Coerced to the enclosing function's return type, so return 1; in a float
                    // function emits return float(1);.
                    var e = Coerce(Expr(), _ret);
                    _o.Append(' ').Append(e.Emit());
                }
                Expect(";"); _o.Append(";\n");
                return;
            }
            if (Is("discard") || Is("break") || Is("continue"))
            {
                Ind(ind);
                // The keyword is emitted before its semicolon is checked.
                _o.Append(Next().S).Append(";\n");
                Expect(";");
                return;
            }
            // local declaration?
            int q = 0;
            while (Peek(q).K == TK.Id && Qual.Contains(Peek(q).S)) q++;
            // A type followed by an identifier means a declaration; a type followed by '(' is a
            // constructor call and falls through to the expression path.
            if (IsTypeTok(q) && Peek(q + 1).K == TK.Id)
            {
                var quals = new List<string>();
                // Only const survives among local qualifiers.
                for (int k = 0; k < q; k++) { var s = Next().S; if (s == "const") quals.Add(s); }
                var ty = TypeName(Next().S);
                string name = Next().S;
                Ind(ind);
                _o.Append(quals.Count > 0 ? "const " : "").Append(ty.Name).Append(' ');
                Declarators(ty, name, ind);
                Expect(";");
                _o.Append(";\n");
                return;
            }
            // Anything else is parsed as an expression statement.
            var e2 = Expr(); Expect(";");
            Ind(ind);
            _o.Append(e2.Emit()).Append(";\n");
        }

        /// <summary>
        /// A braced body stays at the header's indentation; a single statement is indented one
        /// level deeper.
        /// </summary>
        private void Sub(int ind)
        {
            if (Is("{")) { Block(ind); return; }
            Statement(ind + 1);
        }

        // --- expressions (precedence climb, single C-like output syntax) ---

        private Ex Expr()
        {
            var e = Assign();
            // Comma operator; the result takes the type of the rightmost operand.
            while (Is(",")) { _p++; var r = Assign(); e = new ExBin { Op = ",", L = e, R = r, T = r.T }; }
            return e;
        }

        private Ex Assign()
        {
            var e = Ternary();
            // The recursive call on the right side makes assignment right-associative.
            if (Is("=") || Is("+=") || Is("-=") || Is("*=") || Is("/="))
            {
                string op = Next().S;
                var r = Assign();
                // Plain '=' always coerces the right side to the target type; compound operators
                // only when both sides are vectors, so v2 += v4 becomes v2 += v4.xy.
                if (op == "=" || (e.T != null && r.T != null && r.T.IsVec && e.T.IsVec)) r = Coerce(r, e.T);
                return new ExBin { Op = op, L = e, R = r, T = e.T };
            }
            return e;
        }

        private Ex Ternary()
        {
            // Both branches are parsed with Assign and unified, so vec4 : vec2 branches become
            // v4.xy : v2.
            var c = Bin(0);
            if (!Is("?")) return c;
            _p++;
            var a = Assign();
            Expect(":");
            var b = Assign();
            Unify(ref a, ref b);
            return new ExTern { C = c, A = a, B = b, T = a.T ?? b.T };
        }

        private Ex Bin(int lvl)
        {
            // Precedence climbing: each level parses operands from the next tighter level and
            // folds its own operators left to right until Unary is reached.
            if (lvl == Levels.Length) return Unary();
            var l = Bin(lvl + 1);
            while (Peek().K == TK.Op && Levels[lvl].Contains(Peek().S))
            {
                string op = Next().S;
                var r = Bin(lvl + 1);
                Ty ty;
                // Additive and multiplicative levels use Arith, which may rewrite either operand.
                if (lvl >= 5)
                    ty = Arith(ref l, ref r, op);
                else if (lvl == 3 || lvl == 4)
                {
                    // Comparisons unify vector operands and always yield bool, as do the logical
                    // levels.
                    if (l.T != null && r.T != null && l.T.IsVec && r.T.IsVec) Unify(ref l, ref r);
                    ty = Ty.Get("bool");
                }
                else ty = Ty.Get("bool");
                l = new ExBin { Op = op, L = l, R = r, T = ty };
            }
            return l;
        }

        /// <summary>
        /// Computes the result type of + - * / % and may rewrite l or r in place; an unknown side
        /// gives the other side's type.
        /// </summary>
        private Ty Arith(ref Ex l, ref Ex r, string op)
        {
            var a = l.T; var b = r.T;
            if (a == null || b == null) return a ?? b;
            // matrix cases first
            if (a.IsMat && b.IsMat) return a;
            // A vector larger than the matrix is truncated: mat3 * v4 emits mat3 * v4.xyz and
            // types as vec3.
            if (a.IsMat && b.IsVec) { if (b.Size > a.Size) r = Trunc(r, a.Size); return Ty.Vec('f', a.Size); }
            if (a.IsVec && b.IsMat) { if (a.Size > b.Size) l = Trunc(l, b.Size); return Ty.Vec('f', b.Size); }
            if (a.IsMat) return a;
            if (b.IsMat) return b;
            // Two vectors of different size are unified by shrinking the longer one; the result is
            // the resulting left type.
            if (a.IsVec && b.IsVec)
            {
                if (a.Size != b.Size) Unify(ref l, ref r);
                return l.T;
            }
            // A vector with a scalar keeps the vector type, and the scalar is left unconverted.
            if (a.IsVec) return a;
            if (b.IsVec) return b;
            if (a.Kind != b.Kind)
            {
                // float op int → float
                if (a.Kind == 'f' || b.Kind == 'f')
                {
                    // For mixed scalars the int side is wrapped, so x * 2 with float x emits x *
                    // float(2).
                    if (a.Kind == 'i') l = Conv(l, Ty.Float); else r = Conv(r, Ty.Float);
                    return Ty.Float;
                }
            }
            // Other scalar mixes, such as int with bool, keep the left type.
            return a;
        }

        /// <summary>
        /// Acts only when both sides are vectors of different sizes; the longer one is cut to the
        /// shorter size, so vec4 with vec2 yields v4.xy.
        /// </summary>
        private void Unify(ref Ex a, ref Ex b)
        {
            if (a.T == null || b.T == null) return;
            if (!a.T.IsVec || !b.T.IsVec || a.T.Size == b.T.Size) return;
            if (a.T.Size > b.T.Size) a = Trunc(a, b.T.Size);
            else b = Trunc(b, a.T.Size);
        }

        private static Ex Trunc(Ex e, int n)
        {
            // Already small enough or unknown: returned unchanged.
            if (e.T == null || e.T.Size <= n) return e;
            // Takes the first n of xyzw, so n = 1 yields a scalar .x swizzle.
            string sw = "xyzw".Substring(0, n);
            // Names, members, calls, indexing and parenthesised forms are swizzled directly;
            // anything else is wrapped, so a + b becomes (a + b).xy.
            Ex sub = e is ExId or ExMem or ExCall or ExIdx or ExParen ? e : new ExParen { E = e, T = e.T };
            return new ExMem { E = sub, M = sw, T = e.T.WithSize(n) };
        }

        /// <summary>
        /// Conversion via a constructor-style call, for example int(f).
        /// </summary>
        private static Ex Conv(Ex e, Ty t) => new ExCall { F = t.Name, A = { e }, T = t };

        /// <summary>
        /// Rules apply in order. Want vec3 with a vec4 gives .xyz, want float with a vec2 gives .x,
        /// want float with an int gives float(i), and want vec3 with a float gives vec3(f). Shorter
        /// vectors, matrices and unknowns pass through unchanged.
        /// </summary>
        private static Ex Coerce(Ex e, Ty want)
        {
            if (want == null || e.T == null) return e;
            if (want.IsVec && e.T.IsVec && e.T.Size > want.Size) return Trunc(e, want.Size);
            if (want.IsScalar && e.T.IsVec) return Trunc(e, 1);
            if (want.IsScalar && e.T.IsScalar && want.Kind != e.T.Kind) return Conv(e, want);
            if (want.IsVec && e.T.IsScalar) return Conv(e, want);
            return e;
        }

        private Ex Unary()
        {
            if (Is("-") || Is("+") || Is("!") || Is("++") || Is("--"))
            {
                string op = Next().S;
                var e = Unary();
                // '!' yields bool; the other prefix operators keep the operand type.
                return new ExUn { Op = op, E = e, T = op == "!" ? Ty.Get("bool") : e.T };
            }
            // cast: (float)x
            if (Is("(") && IsTypeTok(1) && Is(")", 2))
            {
                _p++;
                var ty = TypeName(Next().S);
                _p++;
                return Conv(Unary(), ty);
            }
            return Postfix(Primary());
        }

        private Ex Postfix(Ex e)
        {
            while (true)
            {
                if (Is("["))
                {
                    _p++;
                    var i = Expr(); Expect("]");
                    var ty = e.T;
                    // Only a bare identifier is checked against the array flag.
                    bool isArr = e is ExId id && (Lookup(id.N)?.Arr ?? false);
                    // Non-array indexing takes a component: a matrix gives a float column of its
                    // dimension, and a vector gives a scalar of the same kind.
                    if (!isArr && ty != null)
                        ty = ty.IsMat ? (Ty.Vec('f', ty.Size))
                            : ty.IsVec ? ty.WithSize(1) : ty;
                    // Float indices are wrapped as int(...).
                    if (i.T != null && i.T.Kind == 'f') i = Conv(i, Ty.Get("int"));
                    e = new ExIdx { E = e, I = i, T = ty };
                    continue;
                }
                if (Is("."))
                {
                    _p++;
                    string m = Next().S;
                    // Swizzle type comes from the member length, so v.xy is vec2 and v.rgb vec3;
                    // an unknown base stays unknown.
                    e = new ExMem { E = e, M = m, T = e.T?.WithSize(m.Length) };
                    continue;
                }
                if (Is("++") || Is("--"))
                {
                    e = new ExUn { Op = Next().S, E = e, Post = true, T = e.T };
                    continue;
                }
                break;
            }
            return e;
        }

        private Ex Primary()
        {
            var t = Next();
            // A literal is float if its text has a dot or exponent, otherwise int.
            if (t.K == TK.Num) return new ExNum { V = t.S, T = t.S.Contains('.') || t.S.Contains('e') || t.S.Contains('E') ? Ty.Float : Ty.Get("int") };
            if (t.S == "(")
            {
                var e = Expr(); Expect(")");
                return new ExParen { E = e, T = e.T };
            }
            if (t.K != TK.Id) throw new System.FormatException("unexpected '" + t.S + "'");
            if (t.S == "true" || t.S == "false") return new ExId { N = t.S, T = Ty.Get("bool") };

            if (Is("("))
            {
                _p++;
                // tex2D is renamed to texture2D before TypeCall looks up its rules.
                var call = new ExCall { F = t.S == "tex2D" ? "texture2D" : t.S };
                // Arguments are parsed with Assign so commas separate them rather than forming
                // comma expressions.
                while (!Is(")")) { call.A.Add(Assign()); if (Is(",")) _p++; }
                _p++;
                TypeCall(call);
                return call;
            }
            // Variables are resolved through the scope stack; undeclared names get a null type.
            var v = Lookup(t.S);
            return new ExId { N = t.S, T = v?.T };
        }

        private void TypeCall(ExCall c)
        {
            var a = c.A;
            // Uses Ty.Get rather than TypeName, so the bare word sampler is not treated as a
            // constructor.
            var ctor = Ty.Get(c.F);
            if (ctor != null)
            {
                c.T = ctor;
                FixCtor(c, ctor);
                return;
            }
            switch (c.F)
            {
                case "texture2D":
                case "texture2DLod":
                case "texture2DProj":
                    // The coordinate is coerced to vec2, or for texture2DProj to vec3 unless it is
                    // already vec4; texture2D(t, uv4) becomes texture2D(t, uv4.xy).
                    if (a.Count > 1) a[1] = Coerce(a[1], Ty.Get(c.F == "texture2DProj"
                        ? (a[1].T?.Size == 4 ? "vec4" : "vec3") : "vec2"));
                    c.T = Ty.Get("vec4");
                    break;
                case "textureCube":
                    c.T = Ty.Get("vec4");
                    break;
                case "dot":
                case "distance":
                    // Both vectors are unified to the shorter size; the result is always float.
                    if (a.Count == 2) { var x = a[0]; var y = a[1]; Unify(ref x, ref y); a[0] = x; a[1] = y; }
                    c.T = Ty.Float;
                    break;
                case "length": c.T = Ty.Float; break;
                case "cross":
                    // Every argument is coerced toward vec3: a vec4 becomes .xyz and a scalar
                    // becomes vec3(x).
                    for (int n = 0; n < a.Count; n++) a[n] = Coerce(a[n], Ty.Get("vec3"));
                    c.T = Ty.Get("vec3");
                    break;
                case "faceforward":
                case "mix":
                case "clamp":
                case "smoothstep":
                case "refract":
                    // longer vector args are truncated to the shortest
                    var vecs = a.Where(x => x.T != null && x.T.IsVec).ToList();
                    if (vecs.Count > 0)
                    {
                        // The target is the smallest vector size among the vector arguments:
                        // mix(a3, b4, 0.5) becomes mix(a3, b4.xyz, 0.5) and types as vec3.
                        int big = vecs.Min(x => x.T.Size);
                        for (int n = 0; n < a.Count; n++)
                            if (a[n].T != null && a[n].T.IsVec && a[n].T.Size > big) a[n] = Trunc(a[n], big);
                    }
                    Ex ls = c.F == "smoothstep" ? a[a.Count - 1] : a[0];
                    // The result is the first vector argument type; otherwise smoothstep uses its
                    // last argument and the others their first, falling back to float.
                    c.T = a.Select(x => x.T).FirstOrDefault(t => t != null && t.IsVec) ?? ls.T ?? Ty.Float;
                    if (c.F == "refract") c.T = a[0].T;
                    break;
                default:
                    if (GenSame.Contains(c.F)) // same type out
                        c.T = a.Count > 0 ? a[0].T : Ty.Float;
                    else if (GenPair.Contains(c.F))
                    {
                        if (a.Count == 2 && a[0].T != null && a[1].T != null && a[0].T.IsVec && a[1].T.IsVec)
                        { var x = a[0]; var y = a[1]; Unify(ref x, ref y); a[0] = x; a[1] = y; }
                        // step(edge,x): result follows LAST arg (edge may be scalar)
                        c.T = c.F == "step" ? a[a.Count - 1].T : (a[0].T ?? a[^1].T);
                        // A scalar first argument with a vector second gives the vector type, so
                        // max(0.0, v3) types as vec3.
                        if (a.Count == 2 && a[0].T != null && a[1].T != null && a[0].T.IsScalar && a[1].T.IsVec)
                            c.T = a[1].T;
                    }
                    else if (_funcs.TryGetValue(c.F, out var f))
                    {
                        // Arguments to functions defined earlier are coerced to the recorded
                        // parameter types; extra arguments are left alone.
                        for (int n = 0; n < a.Count && n < f.Params.Count; n++)
                            a[n] = Coerce(a[n], f.Params[n]);
                        c.T = f.Ret;
                    }
                    else c.T = a.Count > 0 ? a[0].T : null;
                    break;
            }
        }

        /// <summary>Trim constructor args so the component count matches the target type
        /// (too many components in a constructor is an error in GLSL 120).</summary>
        private static void FixCtor(ExCall c, Ty t)
        {
            // Non-vector targets and single-argument vector constructors are left alone, except a
            // scalar built from a vector, where float(v) becomes float(v.x).
            if (!t.IsVec || c.A.Count <= 1)
            {
                if (t.IsScalar && c.A.Count == 1)
                    c.A[0] = c.A[0].T != null && c.A[0].T.IsVec ? Trunc(c.A[0], 1) : c.A[0];
                return;
            }
            int want = t.Size, have = 0;
            for (int n = 0; n < c.A.Count; n++)
            {
                int sz = c.A[n].T?.Size ?? 1;
                // A matrix counts as 99 components so it always fills the rest of the target.
                if (c.A[n].T != null && c.A[n].T.IsMat) sz = 99;
                int rem = want - have;
                // Once the target is full, all remaining arguments are dropped: vec2(x, y, z)
                // becomes vec2(x, y).
                if (rem <= 0) { c.A.RemoveRange(n, c.A.Count - n); break; }
                // A vector overshooting the remaining count is cut: vec3(a2, b2) becomes vec3(a2,
                // b2.x).
                if (sz > rem && c.A[n].T != null && c.A[n].T.IsVec) { c.A[n] = Trunc(c.A[n], rem); sz = rem; }
                have += Math.Min(sz, rem);
            }
        }

        // --- scopes & types ---

        private static Ty TypeName(string s) => s == "sampler" ? Ty.Get("sampler2D") : Ty.Get(s);
        /// <summary>
        /// True for an identifier naming a known type, including sampler.
        /// </summary>
        private bool IsTypeTok(int o = 0) => Peek(o).K == TK.Id && TypeName(Peek(o).S) != null;

        /// <summary>
        /// Always declares into the innermost scope; redeclaring a name there overwrites it.
        /// </summary>
        private void Declare(string n, Ty t, bool arr) => _scopes[^1][n] = (t, arr);
        /// <summary>
        /// Searches from the innermost scope outward, so inner declarations shadow outer ones; null
        /// when not found.
        /// </summary>
        private (Ty T, bool Arr)? Lookup(string n)
        {
            for (int i = _scopes.Count - 1; i >= 0; i--)
                if (_scopes[i].TryGetValue(n, out var v)) return v;
            return null;
        }

        /// <summary>
        /// Functions whose result has the same type as their first argument.
        /// </summary>
        private static readonly HashSet<string> GenSame = new()
        { "radians", "degrees", "sin", "cos", "tan", "asin", "acos", "exp", "log", "exp2", "log2",
          "sqrt", "inversesqrt", "abs", "sign", "floor", "ceil", "fract", "normalize" };
        /// <summary>
        /// Two-argument functions whose vector arguments are unified before typing.
        /// </summary>
        private static readonly HashSet<string> GenPair = new()
        { "pow", "mod", "min", "max", "step", "reflect", "atan" };
    }
}
