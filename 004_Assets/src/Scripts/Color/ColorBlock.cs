/*
 * Gives each Button under this object a click listener that passes that button's own Image to
 * ColorPicker.I.ApplyImageColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Evravel
{
    public class ColorBlock : MonoBehaviour
    {
        List<Button> colorStraws;
        
        // Start is called before the first frame update
        void Start()
        {
            colorStraws = new List<Button>();
            RefreshColorStraws();
        }
        void RefreshColorStraws()
        {
          
            var btns = GetComponentsInChildren<Button>();
            for (int i = 0; i < btns.Length; i++)
            {
                var btn = btns[i];
                // The Contains check stops an already listed button from getting a second listener
                // if the refresh runs again.
                if (!colorStraws.Contains(btn))
                {
                    colorStraws.Add(btn);
                    btn.onClick.AddListener(() => { ColorPicker.I.ApplyImageColor(btn.image); });
                }
            }
        }

       
    }
}
