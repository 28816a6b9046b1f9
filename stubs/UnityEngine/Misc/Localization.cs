// Stands in for the UnityEngine.Localization package, which the code imports but whose types it does not call:
// a Locale identified by its code, and the selected one.
namespace UnityEngine.Localization
{
    public class Locale
    {
        public string Identifier { get; }
        public string LocaleName => Identifier;
        public Locale(string code) { Identifier = code; }
        public static Locale CreateLocale(string code) => new Locale(code);
        public override string ToString() => Identifier;
    }
}
