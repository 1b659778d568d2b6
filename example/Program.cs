// Does the host's part that Unity does for the real project, on the engine stand-in of stubs/:
// builds the scene that the scripts' fields and tags expect, runs the player loop and turns typed
// lines into the panel's typing and clicks. It simulates no physics: the car moves only by `car`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scene, made in the order Unity would load it: the car with its wheels and the objects its
/// Controller points at, then the cameras and the panel, then the buttons' targets.
/// </summary>
public class CarScene
{
    public static readonly string[] wheelTags = { "Front_left", "Front_right", "Rear_left", "Rear_right" };

    public GameObject car;
    public Controller controller;
    public Kinematic kinematic;
    public WheelCollider[] wheels = new WheelCollider[4];
    public Parameter_Control panel;

    public static CarScene Build(int flag, bool useICR)
    {
        CarScene scene = new CarScene();
        scene.car = new GameObject("Car");
        scene.car.AddComponent<Rigidbody>();
        Controller controller = scene.controller = scene.car.AddComponent<Controller>();
        controller.flag = flag;
        controller.UseICR = useICR;
        scene.kinematic = scene.car.AddComponent<Kinematic>();
        scene.kinematic.axleInfos = new List<AxleInfo>();
        for (int i = 0; i < 4; i++)
        {
            GameObject wheel = new GameObject(wheelTags[i]);
            wheel.tag = wheelTags[i];
            wheel.transform.SetParent(scene.car.transform);
            wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.75f : 0.75f, 0f, i < 2 ? 1.25f : -1.25f);
            new GameObject(wheelTags[i] + "_visual").transform.SetParent(wheel.transform);
            scene.wheels[i] = wheel.AddComponent<WheelCollider>();
            scene.kinematic.axleInfos.Add(new AxleInfo { Wheel = scene.wheels[i], steering = i < 2, motor = i >= 2 });
        }
        controller.trajPoint = new GameObject("trajPoint").AddComponent<Rigidbody>();
        controller.ActualBall = new GameObject("ActualBall");
        controller.keyBall = new GameObject("keyBall");
        controller.cave = new GameObject("cave");
        controller.plane = new GameObject("plane");
        controller.linea = new GameObject("linea");
        controller.line = new GameObject("line").AddComponent<LineRenderer>();
        controller.line2 = new GameObject("line2").AddComponent<LineRenderer>();

        // The panel's cameras, fields, texts, image and hide button, each an object of that name.
        scene.panel = new GameObject("Panel").AddComponent<Parameter_Control>();
        foreach (FieldInfo field in typeof(Parameter_Control).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            GameObject part = new GameObject(field.Name);
            field.SetValue(scene.panel, field.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(field.FieldType));
        }
        new GameObject("Restart").AddComponent<restart>();
        new GameObject("Exit").AddComponent<exitgame>();
        return scene;
    }

    public Camera TopCamera()
    {
        return new[] { panel.Lateral_Camera, panel.TopView_Camera, panel.Front_Camera, panel.Inside_Camera }.OrderByDescending(c => c.depth).First();
    }
}

/// <summary>
/// The player loop: Start once on each script, then per physics step Time advances and every
/// script gets FixedUpdate, then Update. Messages are found by name, public or private.
/// </summary>
public class Player
{
    public CarScene scene;
    public bool running = true;
    private readonly int flag;
    private readonly bool useICR;
    private readonly TextWriter output;

    public Player(int flag, bool useICR, TextWriter output)
    {
        this.flag = flag;
        this.useICR = useICR;
        this.output = output;
        Load();
    }

    /// <summary>
    /// Drops every object, builds the scene again and starts it; statics and Time go on.
    /// </summary>
    private void Load()
    {
        GameObject.live.Clear();
        scene = CarScene.Build(flag, useICR);
        Send("Start");
        IEnumerable<string> fields = typeof(Parameter_Control).GetFields().Where(f => f.FieldType == typeof(InputField))
            .Select(f => f.Name + "=" + ((InputField)f.GetValue(scene.panel)).text);
        output.WriteLine(string.Join(" ", fields) + " | " + scene.panel.UsedMethod.text);
    }

    private IEnumerable<MonoBehaviour> Scripts()
    {
        return GameObject.live.ToArray().SelectMany(g => g.GetComponents<MonoBehaviour>());
    }

    private void Send(string message)
    {
        foreach (MonoBehaviour script in Scripts())
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null)
            {
                Call(script, method);
            }
        }
    }

    /// <summary>
    /// An exception is logged, as Unity's console does, and the run goes on.
    /// </summary>
    private void Call(MonoBehaviour script, MethodInfo method)
    {
        try
        {
            method.Invoke(script, null);
        }
        catch (TargetInvocationException e)
        {
            output.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
    }

    public void Step()
    {
        Time.time += Time.fixedDeltaTime;
        Send("FixedUpdate");
        Send("Update");
        UnityEngine.Object.DestroyDue();
        EndOfFrame();
    }

    /// <summary>
    /// Carries out a quit or scene load that a script asked for during the frame.
    /// </summary>
    private void EndOfFrame()
    {
        if (Application.quitRequested)
        {
            Quit();
        }
        else if (SceneManager.sceneToLoad != null)
        {
            SceneManager.sceneToLoad = null;
            Send("OnDestroy");
            Load();
        }
    }

    public void Quit()
    {
        Send("OnApplicationQuit");
        running = false;
    }

    /// <summary>
    /// N steps, `car X Z YAW SPEED`, a panel field's name and its text, or a button handler.
    /// </summary>
    public void Execute(string line)
    {
        string[] words = line.Trim().Split(' ');
        int steps;
        FieldInfo field = typeof(Parameter_Control).GetField(words[0]);
        if (int.TryParse(words[0], out steps))
        {
            for (int i = 0; i < steps && running; i++)
            {
                Step();
            }
            Vector3 position = scene.car.transform.position;
            output.WriteLine("t=" + Time.time + " x=" + position.x + " z=" + position.z + " vr=" + Controller.vr
                + " steer=" + Kinematic.SteeringFrontLeft + " torque=" + Kinematic.TorqueRearLeft
                + " steerAngle=" + scene.wheels[0].steerAngle + " motorTorque=" + scene.wheels[2].motorTorque
                + " speed=" + scene.panel.Actualvelocity.text + " fill=" + scene.panel.Speed.fillAmount
                + " camera=" + scene.TopCamera().gameObject.name + " hide=" + scene.panel.Hide_button.activeSelf);
        }
        else if (words[0] == "car")
        {
            // The physics engine's part: where the car is and how fast it goes.
            Transform body = scene.car.transform;
            body.position = new Vector3(float.Parse(words[1]), body.position.y, float.Parse(words[2]));
            body.rotation = Quaternion.Euler(0f, float.Parse(words[3]), 0f);
            scene.car.GetComponent<Rigidbody>().velocity = body.rotation * new Vector3(0f, 0f, float.Parse(words[4]));
        }
        else if (field != null && field.FieldType == typeof(InputField))
        {
            ((InputField)field.GetValue(scene.panel)).text = line.Trim().Substring(words[0].Length).Trim();
        }
        else
        {
            MonoBehaviour target = Scripts().FirstOrDefault(s => s.GetType().GetMethod(words[0], Type.EmptyTypes) != null);
            if (target == null)
            {
                output.WriteLine("unknown input: " + line);
                return;
            }
            Call(target, target.GetType().GetMethod(words[0], Type.EmptyTypes));
            EndOfFrame();
        }
    }

    public static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: dotnet run --project example -- FLAG(0-3) icr|heuristic");
            return;
        }
        Player player = new Player(int.Parse(args[0]), args[1] == "icr", Console.Out);
        string line;
        while (player.running && (line = Console.ReadLine()) != null)
        {
            try
            {
                player.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        if (player.running)
        {
            player.Quit();
        }
    }
}
