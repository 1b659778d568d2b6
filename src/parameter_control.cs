/*
 * Links the on-screen panel to Controller's static tuning values. Start fills the input fields
 * with the current values and puts the lateral camera on top. Update_parameters writes the parsed
 * fields back, the click handlers choose which camera draws last, and Update shows the measured
 * forward speed as text and as a fill bar.
 */
using UnityEngine;
using UnityEngine.UI;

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


        // Look-ahead and prop are the statics Controller.Start copies from the chosen path, so the
        // panel shows the path's values only if that Start has already run.
        MaxVel.text = (Controller.vmax).ToString();
        Acc.text = (Controller.a).ToString();
        Dec.text = (Controller.d).ToString();
        kp_value.text = (Controller.kp).ToString();
        kd_value.text = (Controller.kd).ToString();
        ki_value.text = (Controller.ki).ToString();
        Lookahead_value.text = (Controller.ahead_Step).ToString();
        prop_value.text = (Controller.pro_p).ToString();


        // Unity draws cameras with higher depth later, on top, so the single camera at depth 1 is
        // the visible view; each click handler below follows the same pattern.
        Lateral_Camera.depth = 1;
        TopView_Camera.depth = 0;
        Front_Camera.depth = 0;
        Inside_Camera.depth = 0;
        Hide_button.SetActive(false);


        // method mirrors Controller's UseICR, copied in Controller.Start.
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
    /// A field whose text does not parse (empty, non-numeric, or a decimal look-ahead) keeps its
    /// value, and the other fields are still applied. Parsing uses the current culture's decimal
    /// separator, the one Start shows the values in.
    /// </summary>
    public void Update_parameters()
    {
        float value;
        int steps;
        if (float.TryParse(MaxVel.text, out value)) { Controller.vmax = value; }
        if (float.TryParse(Acc.text, out value)) { Controller.a = value; }
        if (float.TryParse(Dec.text, out value)) { Controller.d = value; }
        if (float.TryParse(kp_value.text, out value)) { Controller.kp = value; }
        if (float.TryParse(kd_value.text, out value)) { Controller.kd = value; }
        if (float.TryParse(ki_value.text, out value)) { Controller.ki = value; }
        // Look-ahead is an index offset along the trajectory, so only whole numbers are taken.
        // Controller.FixedUpdate copies it and pro_p into its own fields on every physics step.
        if (int.TryParse(Lookahead_value.text, out steps)) { Controller.ahead_Step = steps; }
        if (float.TryParse(prop_value.text, out value)) { Controller.pro_p = value; }
    }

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

    public void Inside_Click()
    {
        Lateral_Camera.depth = 0;
        TopView_Camera.depth = 0;
        Front_Camera.depth = 0;
        Inside_Camera.depth = 1;
        // Only the inside view shows the hide button.
        Hide_button.SetActive(true);
    }


    void Update()
    {
        Actualvelocity.text = (Controller.vap).ToString();
        // Fill is speed divided by vmax+1, so with vmax 3 and vap 3 the bar shows 0.75.
        Speed.fillAmount = (1 / (Controller.vmax + 1)) * (Controller.vap);
    }
  
    
}
