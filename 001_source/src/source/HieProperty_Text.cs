/*
 * String property keyed "string" that reads and writes a TMP_Text's text; the parameterless
 * constructor binds nothing.
 */
using TMPro;


public class HieProperty_Text : Property<string>
{
    public HieProperty_Text() { }

    public HieProperty_Text(TMP_Text txt)
    {
        Get = () => { return txt.text; };
        Set = (str) => { txt.text = str; };
    }

    public override string PropertyType => "string";
    public override int Height => 132;
}
