/*
 * On Start, fills this object's Text component with the five PreciseLocale values, one labelled
 * line each.
 */
using UnityEngine;
using HyperCasual;
using UnityEngine.UI;

public class PreciseLocaleText : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = "LANGUAGE ID: "+PreciseLocale.GetLanguageID()+
        " \nLANGUAGE: "+PreciseLocale.GetLanguage()+
        " \n REGION: "+PreciseLocale.GetRegion()+
        " \n CURRENCY CODE: "+PreciseLocale.GetCurrencyCode()+
        " \n CURRENCY SYMBOL: "+PreciseLocale.GetCurrencySymbol();
    }
}
