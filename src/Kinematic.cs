using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AxleInfo
{
    public WheelCollider Wheel; //ogni volta che trovo la classe axleinfo me la salvo in wheel sottoforma di info e collegarle a delle ruote
    public bool motor; //is this wheel attached to motor?      
    public bool steering;//does this wheel apply steer angle?      






}

/// <summary>
/// Copies the static steering and torque values to wheel colliders each physics step, matched by
/// the collider's tag.
/// </summary>
public class Kinematic : MonoBehaviour //prendo le info passatem in asttoinfos e le applico alla mia macchina
{


    public List<AxleInfo> axleInfos; // the information about each individual axle
    //dichiarare che stiamo facendo un sterzo a volante e non uno a gas o macchina cingolata

    public static float SteeringFrontLeft;
    public static float SteeringFrontRight;
    public static float SteeringRearLeft;
    public static float SteeringRearRight;

    public static float TorqueFrontLeft;
    public static float TorqueFrontRight;
    public static float TorqueRearLeft;
    public static float TorqueRearRight;

    public static float SteeringFrontLeft2;
    public static float SteeringFrontRight2;
    public static float SteeringRearLeft2;
    public static float SteeringRearRight2;

    public static float TorqueFrontLeft2;
    public static float TorqueFrontRight2;
    public static float TorqueRearLeft2;
    public static float TorqueRearRight2;


    /// <summary>
    /// Declared but not used by the code here.
    /// </summary>
    private static Dictionary<string, int> steeringIndex;

    private static Dictionary<string, int> torqueIndex;

    // finds the corresponding visual wheel
    // correctly applies the transform
    public void ApplyLocalPositionToVisuals(WheelCollider collider) //applica il movimento effettivo alla ruota(a sinistra)
    {
        // A collider with no child mesh is left without visuals, and no error is raised.
        if (collider.transform.childCount == 0)
        {
            return;
        }

        // The visual wheel must be the collider's first child; its pose is overwritten every step.
        Transform visualWheel = collider.transform.GetChild(0); //prende la ruota a sinistra (prende il primo figilio)
        //interfaccia comune alla rotazione 
        
        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        //ruota passata dal subcollader (molto probabile)
        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }

    public void FixedUpdate()
    {

        //itero sulla lista di AxleInfo e girerà due volte (prima e seconda asse)
        //axles diventa una variabile dove gli assegno una posizione associata alla posizione di masssa
        //applico le info alle variabili di quelle schifezze che mi sono dichiarato ovvero : steering, motor , wheel
        foreach (AxleInfo axleInfo in axleInfos) 
        {

            // A tag outside the eight listed cases leaves that wheel's angle unchanged.
            if (axleInfo.steering)  //se get la while poiché mi giro 4 ruote (passo 4 volte dentro il bool)
            {
                switch (axleInfo.Wheel.tag)
                {
                    case "Front_left":
                        axleInfo.Wheel.steerAngle = SteeringFrontLeft;
                        break;

                    case "Front_right":
                        axleInfo.Wheel.steerAngle = SteeringFrontRight;
                        break;

                    case "Rear_left":
                        axleInfo.Wheel.steerAngle = SteeringRearLeft;
                        break;

                    case "Rear_right":
                        axleInfo.Wheel.steerAngle = SteeringRearRight;
                        break;

                    case "Front_left2":
                        axleInfo.Wheel.steerAngle = SteeringFrontLeft2;
                        break;

                    case "Front_right2":
                        axleInfo.Wheel.steerAngle = SteeringFrontRight2;
                        break;

                    case "Rear_left2":
                        axleInfo.Wheel.steerAngle = SteeringRearLeft2;
                        break;

                    case "Rear_right2":
                        axleInfo.Wheel.steerAngle = SteeringRearRight2;
                        break;
                }
                 
                
            }

            // Steering and torque are gated separately, so a single axle may steer, drive, both or
            // neither.
            if (axleInfo.motor) //aggiornamento delle ruote(coppia del motore) == keeping in current lane
            {
                switch (axleInfo.Wheel.tag)
                {
                    case "Front_left":
                        axleInfo.Wheel.motorTorque = TorqueFrontLeft;
                        break;

                    case "Front_right":
                        axleInfo.Wheel.motorTorque = TorqueFrontRight;
                        break;

                    case "Rear_left":
                        axleInfo.Wheel.motorTorque = TorqueRearLeft;
                        break;

                    case "Rear_right":
                        axleInfo.Wheel.motorTorque = TorqueRearRight;
                        break;

                    case "Front_left2":
                        axleInfo.Wheel.motorTorque = TorqueFrontLeft2;
                        break;

                    case "Front_right2":
                        axleInfo.Wheel.motorTorque = TorqueFrontRight2;
                        break;

                    case "Rear_left2":
                        axleInfo.Wheel.motorTorque = TorqueRearLeft2;
                        break;

                    case "Rear_right2":
                        axleInfo.Wheel.motorTorque = TorqueRearRight2;
                        break;
                }
            }
            ApplyLocalPositionToVisuals(axleInfo.Wheel);
        }
    }
}
