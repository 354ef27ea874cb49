// Stands in for the prefabs that the engine's editor makes: reads a prefab resource (Resources/<path>.prefab) into an
// asset object tree that Instantiate copies, as the engine's Resources.Load of a GameObject does.
//
// The format, one entry a line; blank lines and lines starting with '#' are skipped:
//   An object line gives an object's name, indented two spaces a level below its parent (the first object line is
//   the root). A leading '!' marks the object inactive. A name with spaces is written in double quotes.
//   After the name, or on the lines below it that start with '+' or hold '=', come its components and fields:
//     +Type                 adds the component Type (a script, an NGUI widget or an engine component) to the object;
//     field=value           sets a serialized field, or a property, of the component added last (before the first
//                           component: of the GameObject itself, e.g. tag=AudioSystem); "a.b" and "a[2].b" reach into
//                           nested serializable values, lists and arrays.
//   Values: a number, true/false, an enum member's name, text (in double quotes when it holds spaces or commas),
//   null, (x,y,z) for vectors and colours, [a,b,...] for arrays and lists. For a field that holds an object:
//     .               the root; a path such as Panel/Name the object at that path below the root;
//     @UI/Prefab/Item another prefab resource (its asset, for the code to instantiate); for a field of art (a Sprite,
//                     a Texture) the blank placeholder that Resources.Load gives for that path, named after it;
//   the component that the field's type asks for is taken from that object; "Path:Type" names it where the field's
//   type doesn't.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        class Pending
        {
            public object m_target;
            public string m_strField;
            public string m_strValue;
            public string m_strWhere;
        }

        const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Dictionary<string, Type> s_dicType;

        internal static GameObject Load(string file, string path)
        {
            List<GameObject> stack = new List<GameObject>();
            List<Pending> refs = new List<Pending>();
            GameObject root = null;
            object target = null;
            int nLine = 0;
            EngineHost.s_nAsset++;
            try
            {
                foreach (string raw in File.ReadAllLines(file))
                {
                    nLine++;
                    string line = raw.TrimEnd();
                    string body = line.TrimStart();
                    if (body.Length == 0 || body[0] == '#')
                    {
                        continue;
                    }
                    List<string> tokens = Split(body, ' ', true);
                    int i = 0;
                    if (tokens[0][0] != '+' && FieldOf(tokens[0]) < 0)
                    {
                        int nDepth = (line.Length - body.Length) / 2;
                        string name = tokens[0];
                        bool bActive = name[0] != '!';
                        name = Unquote(bActive ? name : name.Substring(1));
                        GameObject go = new GameObject(name);
                        go.m_bActiveSelf = bActive;
                        if (nDepth == 0 && root == null)
                        {
                            root = go;
                        }
                        else if (nDepth < 1 || nDepth > stack.Count)
                        {
                            throw new FormatException("object at depth " + nDepth + " has no parent");
                        }
                        else
                        {
                            go.transform.parent = stack[nDepth - 1].transform;
                        }
                        stack.RemoveRange(nDepth, stack.Count - nDepth);
                        stack.Add(go);
                        target = go;
                        i = 1;
                    }
                    if (stack.Count == 0)
                    {
                        throw new FormatException("no object line before '" + body + "'");
                    }
                    for (; i < tokens.Count; i++)
                    {
                        string tok = tokens[i];
                        if (tok[0] == '+')
                        {
                            Type type = FindType(tok.Substring(1));
                            GameObject go = stack[stack.Count - 1];
                            target = type == typeof(Transform) ? (object)go.transform : go.AddComponent(type);
                            continue;
                        }
                        int nEq = FieldOf(tok);
                        if (nEq < 0)
                        {
                            throw new FormatException("'" + tok + "' is neither a component nor a field");
                        }
                        Pending p = new Pending();
                        p.m_target = target;
                        p.m_strField = tok.Substring(0, nEq);
                        p.m_strValue = tok.Substring(nEq + 1);
                        p.m_strWhere = path + ".prefab:" + nLine;
                        refs.Add(p);
                    }
                }
                if (root == null)
                {
                    throw new FormatException("no object");
                }
                foreach (Pending p in refs)
                {
                    Assign(root, p);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab " + path + " line " + nLine + ": " + e.Message);
                root = null;
            }
            finally
            {
                EngineHost.s_nAsset--;
            }
            return root;
        }

        // The index of '=' in a field token (a name, dots and indices before it), or -1.
        static int FieldOf(string tok)
        {
            int nEq = tok.IndexOf('=');
            if (nEq <= 0 || tok[0] == '"')
            {
                return -1;
            }
            for (int i = 0; i < nEq; i++)
            {
                char c = tok[i];
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '[' || c == ']'))
                {
                    return -1;
                }
            }
            return nEq;
        }

        // Splits at the separator outside quotes, brackets and parentheses.
        static List<string> Split(string s, char sep, bool bSkipEmpty)
        {
            List<string> lst = new List<string>();
            StringBuilder sb = new StringBuilder();
            int nNest = 0;
            bool bQuote = false;
            foreach (char c in s)
            {
                if (c == '"')
                {
                    bQuote = !bQuote;
                }
                else if (!bQuote && (c == '[' || c == '('))
                {
                    nNest++;
                }
                else if (!bQuote && (c == ']' || c == ')'))
                {
                    nNest--;
                }
                if (c == sep && !bQuote && nNest == 0)
                {
                    if (sb.Length > 0 || !bSkipEmpty)
                    {
                        lst.Add(sb.ToString().Trim());
                    }
                    sb.Length = 0;
                    continue;
                }
                sb.Append(c);
            }
            if (sb.Length > 0 || !bSkipEmpty)
            {
                lst.Add(sb.ToString().Trim());
            }
            return lst;
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // Component types by name, from the loaded assemblies and those they reference (a script's assembly may not be
        // loaded yet when its first prefab is read).
        internal static Type FindType(string name)
        {
            if (s_dicType == null)
            {
                s_dicType = new Dictionary<string, Type>();
                List<Assembly> listAssembly = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                foreach (Assembly a in listAssembly.ToArray())
                {
                    foreach (AssemblyName an in a.GetReferencedAssemblies())
                    {
                        try
                        {
                            listAssembly.Add(Assembly.Load(an));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                foreach (Assembly a in listAssembly)
                {
                    if (a is System.Reflection.Emit.AssemblyBuilder)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && typeof(Component).IsAssignableFrom(t) && !s_dicType.ContainsKey(t.Name))
                        {
                            s_dicType[t.Name] = t;
                        }
                    }
                }
            }
            Type found;
            if (!s_dicType.TryGetValue(name, out found))
            {
                throw new FormatException("no component type " + name);
            }
            return found;
        }

        // Walks "a.b[2].c" from the target down to the last member and sets it.
        static void Assign(GameObject root, Pending p)
        {
            object owner = p.m_target;
            string[] parts = p.m_strField.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string name = parts[i];
                int nIndex = -1;
                int nBr = name.IndexOf('[');
                if (nBr > 0)
                {
                    nIndex = int.Parse(name.Substring(nBr + 1, name.Length - nBr - 2));
                    name = name.Substring(0, nBr);
                }
                Type type = MemberType(owner, name);
                bool bLast = i == parts.Length - 1;
                if (nIndex < 0)
                {
                    if (bLast)
                    {
                        SetMember(owner, name, Parse(root, type, p.m_strValue, p));
                        return;
                    }
                    object sub = GetMember(owner, name);
                    if (sub == null)
                    {
                        sub = Activator.CreateInstance(type, true);
                        SetMember(owner, name, sub);
                    }
                    owner = sub;
                    continue;
                }
                Type elem = ElementType(type);
                IList list = GetMember(owner, name) as IList;
                if (type.IsArray && (list == null || list.Count <= nIndex))
                {
                    Array arr = Array.CreateInstance(elem, nIndex + 1);
                    if (list != null)
                    {
                        list.CopyTo(arr, 0);
                    }
                    list = arr;
                    SetMember(owner, name, arr);
                }
                else if (list == null)
                {
                    list = (IList)Activator.CreateInstance(type);
                    SetMember(owner, name, list);
                }
                while (list.Count <= nIndex)
                {
                    list.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
                }
                if (bLast)
                {
                    list[nIndex] = Parse(root, elem, p.m_strValue, p);
                    return;
                }
                if (list[nIndex] == null)
                {
                    list[nIndex] = Activator.CreateInstance(elem, true);
                }
                owner = list[nIndex];
            }
        }

        static Type MemberType(object owner, string name)
        {
            FieldInfo f = FindField(owner.GetType(), name);
            if (f != null)
            {
                return f.FieldType;
            }
            // Writable properties are accepted as targets here, unlike Unity's serializer, which
            // only restores fields and never calls property setters.
            PropertyInfo pi = owner.GetType().GetProperty(name, MEMBERS);
            if (pi == null || !pi.CanWrite)
            {
                throw new FormatException(owner.GetType().Name + " has no field " + name);
            }
            return pi.PropertyType;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, MEMBERS | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        static object GetMember(object owner, string name)
        {
            FieldInfo f = FindField(owner.GetType(), name);
            return f != null ? f.GetValue(owner) : owner.GetType().GetProperty(name, MEMBERS).GetValue(owner, null);
        }

        static void SetMember(object owner, string name, object value)
        {
            FieldInfo f = FindField(owner.GetType(), name);
            if (f != null)
            {
                f.SetValue(owner, value);
            }
            else
            {
                owner.GetType().GetProperty(name, MEMBERS).SetValue(owner, value, null);
            }
        }

        static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        static object Parse(GameObject root, Type type, string value, Pending p)
        {
            // A "null" value gives null even for an array or list field, unlike Unity's
            // serializer, which never leaves a serialized array or list field null.
            if (value == "null")
            {
                return null;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elem = ElementType(type);
                List<string> items = Split(value.Substring(1, value.Length - 2), ',', true);
                IList list = type.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object o = Parse(root, elem, items[i], p);
                    if (type.IsArray)
                    {
                        list[i] = o;
                    }
                    else
                    {
                        list.Add(o);
                    }
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(root, type, value, p);
            }
            value = Unquote(value);
            if (type == typeof(string))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(value);
            }
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color))
            {
                List<string> v = Split(value.Substring(1, value.Length - 2), ',', true);
                float[] f = new float[4] { 0f, 0f, 0f, 1f };
                for (int i = 0; i < v.Count; i++)
                {
                    f[i] = float.Parse(v[i], CultureInfo.InvariantCulture);
                }
                if (type == typeof(Color))
                {
                    return new Color(f[0], f[1], f[2], f[3]);
                }
                return type == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : type == typeof(Vector3) ? (object)new Vector3(f[0], f[1], f[2]) : new Vector4(f[0], f[1], f[2], f[3]);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static Object Reference(GameObject root, Type type, string value, Pending p)
        {
            string strType = null;
            int nColon = value.LastIndexOf(':');
            if (nColon > 0)
            {
                strType = value.Substring(nColon + 1);
                value = value.Substring(0, nColon);
            }
            value = Unquote(value);
            if (value[0] == '@' && strType == null && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type != typeof(Object))
            {
                return Resources.Load(value.Substring(1), type);
            }
            GameObject go;
            if (value[0] == '@')
            {
                go = Resources.Load(value.Substring(1), typeof(GameObject)) as GameObject;
            }
            else
            {
                Transform t = value == "." ? root.transform : root.transform.Find(value);
                go = t == null ? null : t.gameObject;
            }
            if (go == null)
            {
                throw new FormatException(p.m_strWhere + ": no object " + value);
            }
            Type want = strType != null ? FindType(strType) : type;
            if (want == typeof(GameObject) || want == typeof(Object))
            {
                return go;
            }
            Component c = go.GetComponent(want);
            if (c == null)
            {
                throw new FormatException(p.m_strWhere + ": " + value + " has no " + want.Name);
            }
            return c;
        }
    }
}
