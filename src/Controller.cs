using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Globalization;




/// <summary>
/// Drives the car along a path: each physics step it computes a reference speed from the
/// trapezoidal profile, a steering angle from either the ICR or the keypoint heuristic, and writes
/// both into the static Kinematic fields.
/// </summary>
public class Controller : MonoBehaviour {

	public Rigidbody movingBody;
    public Rigidbody trajPoint;
    public GameObject ActualBall;
    public GameObject keyBall;
    public GameObject linea;
    private Vector3[] traj;

    /// <summary>
    /// Gains are static so the parameter panel can change them while the run is going; FixedUpdate
    /// reads them on the next step.
    /// </summary>
    public static float kp = 1000f;
    public static float kd = 50f;
    public static float ki = 0f;

    public static float a = 3f;
    public static float vmax = 3f;
    public static float d = 5f;
    public static float vr; //settare valore di riferimento a velocità max
    public static float vap;
    public static float intError;
    private Vector3 LocVel;
    private float lastVel; //previous step's velocity, for the derivative term
    private Vector3 FLWheel;
    private Vector3 FRWheel;
    private Vector3 RLWheel;
    private Vector3 RRWheel;
    private Vector3 Pmfront; //punto medio rispetto ruote anteriori
    private Vector3 Pmrear; //punto medio rispetto ruote posteriori
    /// <summary>
    /// Starts at a point with huge coordinates, so DrawCircle skips drawing until computeICR has
    /// produced a real centre.
    /// </summary>
    private Vector3 ICR = new Vector3(float.MaxValue, 0, float.MaxValue);
    private Vector3 Pahead;
    public int aheadStep = 5;
    private StreamWriter writetraj;
    private int distKey; //distanza tra keypoint (espressa come indici)
    private int actualKey;
    public int flag;
    private Vector3[] Keypoints;
    private float distHeuristic;
    private Vector3 Psk;
    private Vector3 Pp;
    private Vector3 PskProjection;
    public GameObject cave;
    public GameObject plane;

    public LineRenderer line;

    public LineRenderer line2;

    public int nkey = 30;

    public static float pro_p = 0.2f;

    public float prop = 0.2f; //proporzionalità usata per il punto obiettivo

    //parametri utilizzati per il log su file 
    private StreamWriter writeLog;

    //variabili utilizzate per il controllo dello sterzo
	public bool UseICR;

    public static bool method;
    /*
            *     ^                ^
            *   / |\            /   \
            *  /  | \          R    \
            * /   |b \        /      Ë…
            * <-----|-------->
            *      k        
            * b->wheelbase
            * k->distance between ICR and your position
            * R->circle radius
            * alpha->steering angle
*/
    private float b;
    private float alpha;

    /// <summary>
    /// Logs time, world x/z, lateral offset from the nearest path point in units of vehicle width
    /// and in the car's frame, speed and torque.
    /// </summary>
    private void getLog(Vector3[] traj, Vector3 position, float vehicle_width, float vel, float tork)
    {
        // With an empty trajectory nearestPoint returns 0 and this index throws.
        Vector3 relativePosition = position - traj[nearestPoint(traj, position)];
        relativePosition /= vehicle_width;
        relativePosition = transform.InverseTransformDirection(relativePosition);
        writeLog.WriteLine(Time.time.ToString() + "; " + position.x.ToString() + "; " + position.z.ToString() + "; " + relativePosition.x.ToString() + "; " + vel.ToString() + "; " + tork.ToString() );
    }
    
  /// <summary>
  /// Accepts "(x, y, z)" or "x, y, z" with dot decimals, whatever the machine's locale; fewer
  /// than three fields or unparsable numbers throw.
  /// </summary>
  private Vector3 StringToVector3(string sVector)
    {

        // Remove the parentheses
        if (sVector.StartsWith("(") && sVector.EndsWith(")"))
        {
            sVector = sVector.Substring(1, sVector.Length - 2);
        }
        // split the items
        string[] sArray = sVector.Split(',');
        // store as a Vector3
        Vector3 result = new Vector3(
            float.Parse(sArray[0], CultureInfo.InvariantCulture),
            float.Parse(sArray[1], CultureInfo.InvariantCulture),
            float.Parse(sArray[2], CultureInfo.InvariantCulture));

        return result;
    }

    /// <summary>
    /// Places the car, picks the scene objects and builds the path for the chosen flag. Any flag
    /// outside 0..3 returns trajLength zero vectors.
    /// </summary>
    private Vector3[] initialize_trajectory(int flag, int trajLength = 600)
    {
        Vector3[] t = new Vector3[trajLength];

        switch (flag)
        {
            case 0:
                transform.position = new Vector3(0, 0, 0);
                transform.rotation = Quaternion.Euler(0, 100f, 0);
                prop = 0.6f;
                aheadStep = 100;
                cave.SetActive(true);
                plane.SetActive(false);
                linea.SetActive(false);
                List<Vector3> points = new List<Vector3>();
                // The file is read until ReadLine returns null, so its line count sets the path
                // length and trajLength is ignored here.
                StreamReader reader = new StreamReader("Traiettoria1.txt");
                using (reader)
                {
                    do
                    {
                        string line = reader.ReadLine();
                        if (line != null)
                        { points.Add(StringToVector3(line)); }
                        else { break; }
                    }
                    while (true);
                }
                t = points.ToArray();
                break;
            case 1:
                //Diagonale XZ a velocità max
                cave.SetActive(false);
                plane.SetActive(true);
                prop = 0.2f;
                transform.position = new Vector3(-20f, 0, -10f);// ascissa -20 prima cifra
                transform.rotation = Quaternion.Euler(0, 60f, 0);
                writetraj = new StreamWriter("Trajdump.txt");

                for (int i = 0; i < trajLength; i++)
                {
                    // A straight diagonal: point 3 is at (1, 0, 1), and 600 points span 0 to about
                    // 199.7.
                    t[i] = new Vector3(i / 3.0f, 0f, i / 3.0f);
                    writetraj.WriteLine(t[i].x + "; " + t[i].z);
                }
                writetraj.Close();
                break;
            case 2:
                cave.SetActive(false);
                plane.SetActive(true);
                aheadStep = 15;
                prop = 0.6f;
                transform.position = new Vector3(-150, 0.5f, -150);
                transform.rotation = Quaternion.Euler(0, 45f, 0);
                writetraj = new StreamWriter("Trajdump.txt");
                for (int i = 0; i < trajLength; i++)
                {
                    // A spiral out of (-150, -150): the radius grows as 60*i/trajLength, so point
                    // 300 lies 30 units away at angle pi.
                    t[i] = new Vector3(-150f + 60f * Mathf.Cos(2.0f * Mathf.PI * i / trajLength) * i / trajLength, 0f, -150f + 60f * Mathf.Sin(2.0f * Mathf.PI * i / trajLength) * i / trajLength);
                    writetraj.WriteLine(t[i].x + "; " + t[i].z);
                }
                writetraj.Close();
                break;
            case 3:
                cave.SetActive(false);
                plane.SetActive(true);
                aheadStep = 15;
                transform.position = new Vector3(-90f, 0.5f, 150f);
                transform.rotation = Quaternion.Euler(0, 0, 0);
                writetraj = new StreamWriter("Trajdump.txt");


                //Trajettoria generica curvilinea
                for (int i = 0; i < trajLength; i++)
                {
                    // A rose-like curve round (-150, 150): cos(6*pi*i/n) takes the radius through
                    // zero six times in a lap.
                    t[i] = new Vector3(-150f + 60f * Mathf.Cos(2.0f * Mathf.PI * i / trajLength) * Mathf.Cos(6.0f * Mathf.PI * i / trajLength), 0f, 150f + 60f * Mathf.Sin(2.0f * Mathf.PI * i / trajLength) * Mathf.Cos(6.0f * Mathf.PI * i / trajLength));
                    writetraj.WriteLine(t[i].x + "; " + t[i].z);
                }
                writetraj.Close();
                break;
        }
        return t;
    }

    void DrawCircle(Vector3 centre, Vector3 pos)
    {
        float R = Vector3.Distance(pos, centre);
        // Skips near-straight motion, where the ICR lies very far away and a circle would be
        // meaningless.
        if (R <= 1000000f)
        {
            int steps = 10000; //Cambia qui se vuoi un cerchio più dettagliato

            List<Vector3> points = new List<Vector3>();
            for (float currstep = 0; currstep <= steps; currstep++)
            {
                // 6.28 is a bit under 2*pi, so the drawn circle leaves a tiny gap.
                float x = centre.x + R * Mathf.Cos(6.28f * currstep / steps);
                float z = centre.z + R * Mathf.Sin(6.28f * currstep / steps);
                points.Add(new Vector3(x, 0.05f, z));
            }
            Vector3[] positions = points.ToArray();

            line.positionCount = positions.Length;
            line.SetPositions(positions);
        }
    }

    /// <summary>
    /// Arc length from point 0 to index; -1 means the whole path. Index 0 gives 0, and this is O(n)
    /// on every call.
    /// </summary>
    private float abscissa(Vector3[] traj, int index = -1)
    {
        if (index == -1)
        {
            index = traj.Length - 1;
        }
        float abs = 0.0f;
        for (int i = 1; i <= index; i++)
        {
            abs += Vector3.Distance(traj[i - 1], traj[i]);
        }
        return abs;
    }

    /// <summary>
    /// Linear scan; on ties the first index wins, and an empty array gives 0.
    /// </summary>
    private int nearestPoint(Vector3[] traj, Vector3 position)
    {
        float delta, min = float.MaxValue;
        int pos = 0;
        for (int i = 0; i < traj.Length; i++)
        {
            delta = Vector3.Distance(position, traj[i]);
            if (delta < min)
            {
                min = delta;
                pos = i;
            }
        }
        return pos;
    }

    /// <summary>
    /// The ramp is chosen by time, not position: up to vmax/a seconds v = a*t. After that it
    /// cruises while the remaining length is at least vmax^2/(2d), then decreases linearly and
    /// drops to 0 in the last metre. With vmax=3, d=5 the ramp-down starts 0.9 m from the end.
    /// </summary>
    private float velocityprofile(float a, float vmax, float d, float t, Vector3[] traj, Vector3 position)
    {
        float lenght = abscissa(traj, -1); //lunghezza di tutta la traiettoria (ultimo punto)
        int p = nearestPoint(traj, position); //prende il punto più vicino tra la posizione di massa1 e la traiettoria
        float posLenght = abscissa(traj, p);  //lunghezza (arco) della traiettoria fino a quel punto

        float velocity;

        //---------TRAPEZOIDAL PROFILE-----------
        if (t <= vmax / a)
        {
            velocity = a * t;
        }
        else if (lenght - posLenght >= vmax * vmax / 2f / d)
        {
            velocity = vmax;
        }
        else if (lenght - posLenght >= 1f)
        {
            // Distance already covered inside the ramp-down zone, so velocity goes from vmax at
            // its start to 0 at the end of the zone.
            float s1 = vmax * vmax / 2f / d - (lenght - posLenght); //durata della discesa lineare
            velocity = -2f * d / vmax * s1 + vmax;
        }
        else { velocity = 0.0f; }


        return velocity;

    }



     // function that gives PID control torque v.r.t. velocity profile
    private float controlTorque(float av, float vr, float lastVel = 0)
    {
        // The integral builds up in every call, so FixedUpdate calls this once per step.
        intError += (vr - av) * Time.fixedDeltaTime;  //integral error term for Ki != 0
        // lastVel is the previous step's velocity: with vr held, the error's derivative is (lastVel-av)/dt.
        float torque = kp * (vr - av) + kd * (lastVel - av) / Time.fixedDeltaTime + ki * intError;  //PID
        return torque;
    }

    /// <summary>
    /// The ICR is where the rear-axle line meets the perpendicular bisector of the segment from the
    /// rear midpoint to Pahead. Both are written in slope form, so vertical or parallel lines give
    /// Infinity or NaN.
    /// </summary>
    private Vector3 computeICR(Vector3 RLWheel, Vector3 RRWheel, Vector3 Pmrear, Vector3 Pmfront, Vector3 Pclose, Vector3 Pahead)
    {
        //Calcolo m e q del coefficiente della retta passante per le ruote posteriori
        float m_line1 = (RLWheel.z - RRWheel.z) / (RLWheel.x - RRWheel.x);
        float q_line1 = RLWheel.z - m_line1 * RLWheel.x;

        //Calcolo m e q del coefficiente della retta ortogonale alla retta passante per il punto medio delle
        //ruote posteriori  e orientata verso la meta davanti
        float m_line2_min = (Pahead.z - Pmrear.z) / (Pahead.x - Pmrear.x);
        Vector3 midPoint = (Pahead + Pmrear) / 2.0f;
        float m_line2 = -1 / m_line2_min;
        float q_line2 = midPoint.z - midPoint.x * m_line2;

        //intersezione tra le 2 rette per trovare il centro dell'ICR     
        float x = (q_line2 - q_line1) / (m_line1 - m_line2);
        float z = m_line2 * x + q_line2;
        Vector3 ICR = new Vector3(x, 0, z);
        return ICR;
    }


    /// <summary>
    /// Bicycle model: tan(alpha) = b/k, with b the wheelbase and k the ICR distance from the rear
    /// midpoint. The sign comes from the side the ICR is on in the car's local frame.
    /// </summary>
    private float steeringAngle(Vector3 ICR, Vector3 Pmrear, Vector3 Pmfront)
    {
        float k = Vector3.Distance(ICR, Pmrear);
        b = Vector3.Distance(Pmrear, Pmfront);

        if (transform.InverseTransformPoint(ICR).x < 0)//se l'ICR e' dalla parte opposta rispetto alla ruota
        {
            alpha = -Mathf.Atan2(b, k) * Mathf.Rad2Deg; //atan2(y,x) torna l'angolo tra l'asse x e il vettore (passato) tra 
                                                       //parametri, è un espressione che racchiude sia sin che cos
        }
        else
        {
            alpha = Mathf.Atan2(b, k) * Mathf.Rad2Deg;
        }

        return alpha;
    }

    /// <summary>
    /// Takes nkey evenly spaced points along the path. Integer division: 600/30 = 20, so the
    /// keypoints are at 20,40,...,600, and the last one clamps to index 599. With fewer points than
    /// nkey, distKey is 0 and every keypoint is traj[0].
    /// </summary>
    private Vector3[] createKeypoint(Vector3[] traj, int nkey)
    {
        Vector3[] Keypoints = new Vector3[nkey];

        distKey = Mathf.RoundToInt(traj.Length / nkey); //creo la distanza tra i vari keypoints

        for (int i = 1; i <= nkey; i++)
        {
            if (i * distKey <= traj.Length - 1)
            {
                Keypoints[i - 1] = traj[i * distKey]; //creo i goal parziali
            } else
            {
                Keypoints[i - 1] = traj[traj.Length - 1];
            }
        }

        return Keypoints;
    }

   


     //R e' la distanza tra il centro di massa e il punto PK
    private float heuristicSteering(Vector3 Pmfront, Vector3[] Keypoints, Vector3[] traj, float k, float R)
    {

        // Only the horizontal distance counts; height is ignored.
        distHeuristic = Mathf.Sqrt(Mathf.Pow(Pmfront.x - Keypoints[actualKey].x, 2.0f) + Mathf.Pow(Pmfront.z - Keypoints[actualKey].z, 2.0f)); //distanza punto P dal keypoint attuale

        // Advances at most one keypoint per step, and never past the last one.
        if (distHeuristic < R && actualKey < nkey - 1) //condizione di raggiungimento ed eventuale aggiornamento sui keypoints
        {
            actualKey = actualKey + 1;
        }
       
        // A point part of the way from the front axle toward the keypoint: k=0.2 lies a fifth of
        // the way. It is then snapped onto the path.
        Psk = Pmfront + k * (Keypoints[actualKey] - Pmfront); //Psk=PK cari

        Pp = traj[nearestPoint(traj, Psk)]; //PP è l'obiettivo

        if (flag != 0)
        {
            //Draw the KeyPoints Ball
            GameObject ball = Instantiate(ActualBall, Keypoints[actualKey], Quaternion.identity);
            Destroy(ball, 0.02f);

            //Draw the Keypoint goal Ball
            GameObject ball2 = Instantiate(keyBall, Pp, Quaternion.identity);
            Destroy(ball2, 0.02f);
            line2.positionCount = 2;
            line2.SetPosition(0, new Vector3(transform.position.x, 0.05f, transform.position.z));
            line2.SetPosition(1, new Vector3(Pp.x, 0.05f, Pp.z));
        }

        // In the car's frame x is lateral and z is forward, so Atan2(x,z) is the heading error,
        // positive to the right.
        Vector3 dir = transform.InverseTransformDirection(Pp - Pmfront); //ci dice come posizionare lo sterzo

        //Angle in degrees = Atan2(x / y) * 180 / π
        return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg; // atan2 accetta due parametri (x,y) --> nel nostro caso degli argomenti fittizzi (sinistra e destra) per vedere in che direzione sterzare
        //mettiamo l'angolo nel gradi
    }
    //fine gestione sterzo


    void Start () {

        method = UseICR; // aggiornamento dei parametri sui metodi 


        traj = initialize_trajectory(flag,600);
        // Copied to statics so the UI panel can show and edit them, after the chosen path has set
        // its own values.
        pro_p = prop;
        ahead_Step = aheadStep;
        // Flattened so distances and the ICR geometry work in the XZ plane.
        for(int i=0; i<traj.Length; i++)
        {
            traj[i].y = 0;
            Instantiate(trajPoint, traj[i], Quaternion.identity);
        }

        // Keypoints exist only in heuristic mode; switching method after Start would leave them
        // null.
        if (!UseICR) {
            Keypoints = createKeypoint(traj, nkey);
        }

        writeLog = new StreamWriter("CarLog.txt");
    }

    public static int ahead_Step = 5;

    public void FixedUpdate()
    {

        prop = pro_p; // serve a dare peso alla distanza fra il lookahead e la traietoria , piu vale di più piu 
                      //serve tempo al lookahead per raggiungere la traiettoria

        aheadStep = ahead_Step;

        FLWheel = GameObject.FindGameObjectWithTag("Front_left").transform.position;
        FRWheel = GameObject.FindGameObjectWithTag("Front_right").transform.position;
        // Height is removed so the midpoints lie at y=0, matching the flattened path.
        Pmfront = (FLWheel + FRWheel) / 2.0f - new Vector3(0f, FLWheel.y, 0f);

        RLWheel = GameObject.FindGameObjectWithTag("Rear_left").transform.position;
        RRWheel = GameObject.FindGameObjectWithTag("Rear_right").transform.position;
        Pmrear = (RLWheel + RRWheel) / 2.0f - new Vector3(0f, RLWheel.y, 0f);

        movingBody = GetComponent<Rigidbody>();
        LocVel = transform.InverseTransformDirection(movingBody.velocity);
        vap = LocVel.z;
        vr = velocityprofile(a, vmax, d, Time.time, traj, Pmrear); //massa 1 come riferimento, tempo dalla partenza



        Vector3 Pclose = traj[nearestPoint(traj, Pmrear)];

        // Clamps the look-ahead to the final point near the end of the path.
        if (nearestPoint(traj, Pmrear) + aheadStep >= traj.Length)
        {
            Pahead = traj[traj.Length - 1];
        }
        else
        {
            Pahead = traj[nearestPoint(traj, Pmrear) + aheadStep];
        }


        //aggiornamento per calcolare ICR corretto
        RLWheel = RLWheel - new Vector3(0f, RLWheel.y, 0f);
        RRWheel = RRWheel - new Vector3(0f, RRWheel.y, 0f);
        //end aggiornamento

        if (UseICR)
        {
            ICR = computeICR(RLWheel, RRWheel, Pmrear, Pmfront, Pclose, Pahead);
            float steering_angle = steeringAngle(ICR, Pmrear, Pmfront);
            // Clamped to ±36 degrees, the steering limit applied to both front wheels.
            if (steering_angle > 36)
            {
                steering_angle = 36;
            }
            else if (steering_angle < -36) { steering_angle = -36; }
            Kinematic.SteeringFrontLeft = steering_angle;
            Kinematic.SteeringFrontRight = steering_angle;

            //Draw the sphere
            if (flag != 0)
            {
                GameObject ball = Instantiate(ActualBall, Pahead, Quaternion.identity);
                Destroy(ball, 0.02f);
                DrawCircle(ICR, transform.position);
            }
            
        }

        else
        {


            float steering_angle = heuristicSteering(Pmfront, Keypoints, traj, prop, 3f);
            if (steering_angle > 36)
            {
                steering_angle = 36;
            }
            else if (steering_angle < -36) { steering_angle = -36; }

            Kinematic.SteeringFrontLeft = steering_angle;
            Kinematic.SteeringFrontRight = steering_angle;
        }


 
        
        float torque = controlTorque(LocVel.z, vr, lastVel);
        lastVel = LocVel.z;
        Kinematic.TorqueRearLeft = torque;
        Kinematic.TorqueRearRight = torque;

        getLog(traj, gameObject.transform.position, Vector3.Distance(RLWheel, RRWheel), LocVel.z, torque);
    }

    /// <summary>
    /// Flushes the log; without Close, buffered lines can be lost.
    /// </summary>
    void OnApplicationQuit()
    {
        writeLog.Close();
    }

    /// <summary>
    /// A scene reload destroys the controller without a quit; closing here flushes the log and
    /// frees the file for the next scene.
    /// </summary>
    void OnDestroy()
    {
        writeLog.Close();
    }

}
