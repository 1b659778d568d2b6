using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI panel: shows and edits the Controller statics, switches cameras by depth and shows speed.
/// </summary>
public class Parameter_Control : MonoBehaviour
{
    public InputField MaxVel;
    public InputField Acc;
    public InputField Dec;
    public InputField kp_value;
    public InputField kd_value;
    public InputField ki_value;
    public InputField Lookahead_value;
    public InputField prop_value;

    public Camera Lateral_Camera;
    public Camera TopView_Camera;
    public Camera Front_Camera;
    public Camera Inside_Camera;

    
    public Image Speed;

    public Text Actualvelocity;


    public Text UsedMethod;


    public GameObject Hide_button;

    // Start is called before the first frame update
    public void Start()
    {


        MaxVel.text = (Controller.vmax).ToString();
        Acc.text = (Controller.a).ToString();
        Dec.text = (Controller.d).ToString();
        kp_value.text = (Controller.kp).ToString();
        kd_value.text = (Controller.kd).ToString();
        ki_value.text = (Controller.ki).ToString();
        Lookahead_value.text = (Controller.ahead_Step).ToString();
        prop_value.text = (Controller.pro_p).ToString();


        Lateral_Camera.depth = 1;
        TopView_Camera.depth = 0;
        Front_Camera.depth = 0;
        Inside_Camera.depth = 0;
        Hide_button.SetActive(false);


        if (Controller.method == true)
        {
            UsedMethod.text = "USING ICR METHOD";
        }
        else
        {
            UsedMethod.text = "USING HEURISTIC METHOD";
        }
         
    }



    



    /// <summary>
    /// float.Parse throws on empty or non-numeric text, and then no later field is applied. Parsing
    /// uses the current culture's decimal separator.
    /// </summary>
    public void Update_parameters()
    {
        
        Controller.vmax = float.Parse(MaxVel.text);
        Controller.a = float.Parse(Acc.text);
        Controller.d = float.Parse(Dec.text);
        Controller.kp = float.Parse(kp_value.text);
        Controller.kd = float.Parse(kd_value.text);
        Controller.ki = float.Parse(ki_value.text);
        Controller.ahead_Step = int.Parse(Lookahead_value.text);
        Controller.pro_p = float.Parse(prop_value.text);
    }

    /// <summary>
    /// The camera with the highest depth renders last, so it is the one seen.
    /// </summary>
    public void Lateral_Click()
    {
        Lateral_Camera.depth = 1;
        TopView_Camera.depth = 0;
        Front_Camera.depth = 0;
        Inside_Camera.depth = 0;
        Hide_button.SetActive(false);
    }

    public void TopView_Click()
    {
        
        Lateral_Camera.depth = 0;
        TopView_Camera.depth = 1;
        Front_Camera.depth = 0;
        Inside_Camera.depth = 0;
        Hide_button.SetActive(false);
    }

    public void Front_Click()
    {
        Lateral_Camera.depth = 0;
        TopView_Camera.depth = 0;
        Front_Camera.depth = 1;
        Inside_Camera.depth = 0;
        Hide_button.SetActive(false);
    }

    /// <summary>
    /// The hide button appears only with the inside camera.
    /// </summary>
    public void Inside_Click()
    {
        Lateral_Camera.depth = 0;
        TopView_Camera.depth = 0;
        Front_Camera.depth = 0;
        Inside_Camera.depth = 1;
        Hide_button.SetActive(true);
    }


    void Update()
    {
        Actualvelocity.text = (Controller.vap).ToString();
        // Fill is vap/(vmax+1): at vmax=3 and full speed it reads 0.75. Reversing gives a negative
        // amount, which Image clamps to 0.
        Speed.fillAmount = (1 / (Controller.vmax + 1)) * (Controller.vap);
    }
  
    
}
