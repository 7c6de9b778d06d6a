using UnityEngine;

public class IntTest : MonoBehaviour
{
    /// <summary>
    /// Adding 1 to it in an unchecked context wraps to int.MinValue.
    /// </summary>
    int intmax = int.MaxValue;
    int fisk = 10;
    float laks = 0.3f;

    void Start()
    {
        double a = 1;
        double c = 0;

        a = a - c;
        Debug.Log(c);
        Debug.Log(a);
        Debug.Log(false);
        Debug.Log(true);



        string OtherString = "Dette er \t\n\"tekst!\"";



        string string2 = "\tDette er ogsåtekst";

        // Appending the double uses its default string form, so 1 is added as "1".
        OtherString += a;
        OtherString += string2;


        Debug.Log(OtherString);
    }

    void Update()
    {
    }
}
