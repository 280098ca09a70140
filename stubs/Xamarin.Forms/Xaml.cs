// Stand-in for Xamarin.Forms.Xaml: LoadFromXaml parses the calling class's embedded .xaml at run time and builds
// its tree, for what the app's XAML files use. Prefixed attributes other than x:Name (mc:Ignorable, d:) are skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Convertir turns attribute text into a value by trying, in order, enum names, Forms type
    /// names, IConvertible parsing, public static fields and then the target type's implicit string
    /// operator. x:Reference targets are set only after the whole tree has been filled.
    /// </summary>
    public static class Extensions
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var ensamblado = callingType.Assembly;
            var recurso = ensamblado.GetManifestResourceNames().First(n => n.EndsWith("." + callingType.Name + ".xaml"));
            new Carga(view).Cargar(view, XElement.Load(ensamblado.GetManifestResourceStream(recurso)));
            return view;
        }

        internal static object Convertir(object valor, Type tipo)
        {
            if (valor == null || tipo.IsInstanceOfType(valor))
                return valor;
            var texto = (string)valor;
            if (tipo.IsEnum)
                return Enum.Parse(tipo, texto);
            if (tipo == typeof(Type))
                return DeForms(texto);
            // A Title font size is a fixed 24 here, and other named sizes fail to parse;
            // Xamarin.Forms asks the platform for each named size.
            if (tipo == typeof(double) && texto == "Title")
                return 24.0;
            if (typeof(IConvertible).IsAssignableFrom(tipo))
                return Convert.ChangeType(texto, tipo, CultureInfo.InvariantCulture);
            var campo = tipo.GetField(texto, BindingFlags.Public | BindingFlags.Static);
            return campo != null ? campo.GetValue(null) : tipo.GetMethod("op_Implicit", new[] { typeof(string) }).Invoke(null, new object[] { texto });
        }

        static Type DeForms(string nombre) => typeof(Element).Assembly.GetType("Xamarin.Forms." + nombre);

        static Type Tipo(XName nombre)
        {
            var ns = nombre.NamespaceName;
            if (!ns.StartsWith("clr-namespace:"))
                return DeForms(nombre.LocalName);
            var partes = ns.Substring("clr-namespace:".Length).Split(';');
            return Type.GetType($"{partes[0]}.{nombre.LocalName}, {partes[1].Substring("assembly=".Length)}");
        }

        class Carga
        {
            readonly object raiz;
            readonly NameScope nombres = new();
            readonly List<Action> pendientes = new();

            public Carga(object raiz) => this.raiz = raiz;

            public object Cargar(object obj, XElement e)
            {
                Llenar(obj, e);
                pendientes.ForEach(p => p());
                ((Element)obj).nombres = nombres;
                return obj;
            }

            object Crear(XElement e)
            {
                if (e.Name == X + "Array")
                {
                    var tipo = ((string)e.Attribute("Type")).Trim('{', '}').Split(' ')[1].Split(':');
                    var items = e.Elements().Select(Crear).ToArray();
                    var arreglo = Array.CreateInstance(Tipo(e.GetNamespaceOfPrefix(tipo[0]) + tipo[1]), items.Length);
                    Array.Copy(items, arreglo, items.Length);
                    return arreglo;
                }
                if (e.Name.LocalName == nameof(DataTemplate))
                {
                    var contenido = e.Elements().Single();
                    return new DataTemplate(() => new Carga(raiz).Cargar(Activator.CreateInstance(Tipo(contenido.Name)), contenido));
                }
                var obj = Activator.CreateInstance(Tipo(e.Name));
                Llenar(obj, e);
                return obj;
            }

            void Llenar(object obj, XElement e)
            {
                var tipo = obj.GetType();
                foreach (var a in e.Attributes())
                {
                    if (a.Name == X + "Name")
                        nombres[a.Value] = obj;
                    else if (a.Name.Namespace == XNamespace.None && !a.IsNamespaceDeclaration)
                        Asignar(obj, tipo, a.Name.LocalName, a.Value);
                }
                foreach (var hijo in e.Elements())
                {
                    var punto = hijo.Name.LocalName.IndexOf('.');
                    if (punto < 0)
                        Poner(obj, tipo.GetProperty("Content") ?? tipo.GetProperty("Setters"), hijo);
                    else
                        foreach (var valor in hijo.Elements())
                            Poner(obj, tipo.GetProperty(hijo.Name.LocalName.Substring(punto + 1)), valor);
                }
            }

            void Poner(object obj, PropertyInfo propiedad, XElement e)
            {
                var hijo = Crear(e);
                var destino = propiedad == null ? (obj as Layout)?.hijos ?? obj : propiedad.GetValue(obj);
                if (destino is IDictionary diccionario)
                    diccionario[(string)e.Attribute(X + "Key")] = hijo;
                else if (destino is IList lista)
                    lista.Add(hijo);
                else
                    propiedad.SetValue(obj, hijo);
            }

            void Asignar(object obj, Type tipo, string nombre, string valor)
            {
                var punto = nombre.IndexOf('.');
                if (punto > 0)
                {
                    var metodo = DeForms(nombre.Substring(0, punto)).GetMethod("Set" + nombre.Substring(punto + 1));
                    metodo.Invoke(null, new[] { obj, Convertir(valor, metodo.GetParameters()[1].ParameterType) });
                    return;
                }
                var evento = tipo.GetEvent(nombre);
                if (evento != null)
                {
                    evento.AddEventHandler(obj, Delegate.CreateDelegate(evento.EventHandlerType, raiz, valor));
                    return;
                }
                var propiedad = tipo.GetProperty(nombre);
                var marca = valor.StartsWith("{") ? valor.Trim('{', '}').Split(' ') : new[] { "" };
                // Resources come only from Application.Current, and a Binding takes its second
                // word as the path, so Path= forms do not resolve; Xamarin.Forms also searches the
                // element's own and its ancestors' resources and accepts Path=.
                if (marca[0] == "StaticResource")
                    propiedad.SetValue(obj, Application.Current.Resources[marca[1]]);
                else if (marca[0] == "x:Reference")
                    pendientes.Add(() => propiedad.SetValue(obj, nombres[marca[1]]));
                else if (marca[0] == "Binding")
                    ((Element)obj).enlaces.Add((propiedad, marca[1]));
                else
                    propiedad.SetValue(obj, Convertir(valor, propiedad.PropertyType));
            }
        }
    }
}
