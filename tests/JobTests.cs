/*
 * These xUnit tests drive the car scripts through Player. Each test calls Play to reset the
 * scripts' statics, Time, the quit and scene-load flags and the two log files, then builds a fresh
 * Player that writes into one StringWriter. It types lines through Execute and checks statics,
 * scene objects, panel values and the files written. Dispose quits a player that is still running,
 * so the quit messages run after every test. Helpers place the car with typed `car` lines, find
 * the newest clone of a named object and compare floats within a tolerance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The jobs of the scripts, run through the scene and player loop of example/.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Collects everything the Player writes: the panel line at each load, the report after each
    /// step count and any logged exception, which several tests search for the word "Exception".
    /// </summary>
    private readonly StringWriter output = new StringWriter();
    private Player player;

    /// <summary>
    /// The Player constructor already runs Start and writes the panel line, so a test can check the
    /// effects of loading as soon as this returns.
    /// </summary>
    private Player Play(int flag, bool useICR)
    {
        // Statics outlive a scene, as in Unity, so each test starts from the scripts' defaults.
        Controller.kp = 1000f;
        Controller.kd = 50f;
        Controller.ki = 0f;
        Controller.a = 3f;
        Controller.vmax = 3f;
        Controller.d = 5f;
        Controller.intError = 0f;
        Controller.ahead_Step = 5;
        // Time starts at zero, so a step count maps straight to time: 3 steps give 0.06 s.
        Time.time = 0f;
        Application.quitRequested = false;
        SceneManager.sceneToLoad = null;
        // Deleting the logs lets the existence checks and line counts see only this test's run.
        File.Delete("CarLog.txt");
        File.Delete("Trajdump.txt");
        player = new Player(flag, useICR, output);
        return player;
    }

    public void Dispose()
    {
        if (player != null && player.running)
        {
            player.Quit();
        }
    }

    /// <summary>
    /// Types a `car` line that puts the car beside point i of the flag-1 diagonal, facing along it.
    /// </summary>
    private void PlaceOnDiagonal(int i, float forward, float left, float speed)
    {
        // s is both cos 45 and sin 45: facing 45 degrees, forward is (s, s) and left is (-s, s) in
        // x and z. Point i sits at (i/3, i/3), so neighbouring points are 0.4714 m apart. Example:
        // i = 300 with left 0.2 gives (99.859, 100.141).
        float s = Mathf.Sqrt(0.5f);
        player.Execute("car " + (i / 3f + (forward - left) * s) + " " + (i / 3f + (forward + left) * s) + " 45 " + speed);
    }

    private static Vector3 Clone(string name)
    {
        // Clones are named with "(Clone)" and live keeps creation order, so Last returns the
        // position of the most recently made one.
        return GameObject.live.Last(g => g.name == name + "(Clone)").transform.position;
    }

    /// <summary>
    /// The range is inclusive, 0.01 either side unless given.
    /// </summary>
    private static void Near(float expected, float actual, float tolerance = 0.01f)
    {
        Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }

    [Fact]
    public void Flag0ReadsThePathFileAndShowsTheCave()
    {
        // The file's dot decimals read the same on a machine whose locale uses a decimal comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Start runs inside the constructor, so the path file is read while the comma culture
            // is set.
            Play(0, true);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // The last line has the form "(x, y, z)". Trimming the brackets and splitting on ", "
        // yields its x and z, which the newest trajPoint clone must match.
        string[] last = File.ReadAllLines("Traiettoria1.txt").Last().Trim('(', ')').Split(", ");
        Near(float.Parse(last[0], CultureInfo.InvariantCulture), Clone("trajPoint").x);
        Near(float.Parse(last[2], CultureInfo.InvariantCulture), Clone("trajPoint").z);
        CarScene scene = player.scene;
        Assert.True(scene.controller.cave.activeSelf);
        Assert.False(scene.controller.plane.activeSelf);
        Assert.False(scene.controller.linea.activeSelf);
        // Each line of the file gives exactly one trajPoint clone.
        Assert.Equal(File.ReadAllLines("Traiettoria1.txt").Length, GameObject.live.Count(g => g.name == "trajPoint(Clone)"));
        // The wheels follow the car placed at the origin facing 100 degrees.
        Vector3 frontLeft = GameObject.FindGameObjectWithTag("Front_left").transform.position;
        // The local offset that CarScene gives Front_left, turned 100 degrees about y with the
        // car.
        Vector3 expected = Quaternion.Euler(0f, 100f, 0f) * new Vector3(-0.75f, 0f, 1.25f);
        Near(expected.x, frontLeft.x);
        Near(expected.z, frontLeft.z);
        Assert.True(File.Exists("CarLog.txt"));
        // Flag 0 writes the run log but no path dump.
        Assert.False(File.Exists("Trajdump.txt"));
        // Nothing is drawn on the flag-0 path.
        player.Execute("1");
        Assert.DoesNotContain(GameObject.live, g => g.name == "ActualBall(Clone)");
        Assert.Equal(0, scene.controller.line.positionCount);
    }

    [Theory]
    [InlineData(1, -20f, -10f)]
    [InlineData(2, -150f, -150f)]
    [InlineData(3, -90f, 150f)]
    public void Flags1To3BuildAndDumpTheirPath(int flag, float x, float z)
    {
        // Each flag puts the car at its own start, given by x and z in the data rows.
        Play(flag, false);
        CarScene scene = player.scene;
        Assert.False(scene.controller.cave.activeSelf);
        Assert.True(scene.controller.plane.activeSelf);
        Assert.Equal(x, scene.car.transform.position.x);
        Assert.Equal(z, scene.car.transform.position.z);
        // Each of these flags builds 600 path points, and the dump has one line per point, each
        // with two fields split by "; ".
        Assert.Equal(600, GameObject.live.Count(g => g.name == "trajPoint(Clone)"));
        string[] dump = File.ReadAllLines("Trajdump.txt");
        Assert.Equal(600, dump.Length);
        Assert.Equal(2, dump[300].Split("; ").Length);
        Assert.True(File.Exists("CarLog.txt"));
    }

    [Fact]
    public void SpeedRampsWithTimeAndDrivesTheRearTorque()
    {
        Play(1, true);
        player.Execute("10");
        // After 10 steps Time is 0.2 s, and acceleration 3 gives vr = 3 * 0.2 = 0.6. The car is at
        // rest with no change of speed, so the torque is kp * 0.6 = 600.
        Near(0.6f, Controller.vr, 0.001f);
        Near(600f, Kinematic.TorqueRearLeft, 0.1f);
        Assert.Equal(Kinematic.TorqueRearLeft, player.scene.wheels[2].motorTorque);
        // After 50 more steps the ramp would give 3.6, but vr stops at vmax 3. At 1 m/s the torque
        // is kp * (3 - 1) = 2000, checked on the right wheel.
        PlaceOnDiagonal(300, 0f, 0f, 1f);
        player.Execute("50");
        Assert.Equal(3f, Controller.vr);
        Near(2000f, Kinematic.TorqueRearRight, 0.1f);
        // Speeding up by 0.5 in a step: kd*(1-1.5)/0.02 takes 1250 off kp*(3-1.5).
        PlaceOnDiagonal(300, 0f, 0f, 1.5f);
        player.Execute("1");
        Near(250f, Kinematic.TorqueRearLeft, 0.1f);
    }

    [Fact]
    public void SpeedRampsDownNearTheEndAndStopsInTheLastMetre()
    {
        Play(1, true);
        player.Execute("MaxVel 5");
        player.Execute("Update_parameters");
        // MaxVel 5 takes effect through Update_parameters. After 100 steps (2 s) the ramp, 6, is
        // held at 5.
        player.Execute("100");
        // The rear axle sits 1.25 m behind the car's centre.
        PlaceOnDiagonal(500, 1.25f, 0f, 0f);
        player.Execute("1");
        Assert.Equal(5f, Controller.vr);
        // 4 steps of 0.4714 m left: 5 - 2*(2.5 - 1.8856).
        PlaceOnDiagonal(595, 1.25f, 0f, 0f);
        player.Execute("1");
        Near(3.771f, Controller.vr);
        // Point 598 leaves one spacing, 0.4714 m, which is inside the last metre, so vr drops to
        // 0.
        PlaceOnDiagonal(598, 1.25f, 0f, 0f);
        player.Execute("1");
        Assert.Equal(0f, Controller.vr);
    }

    [Fact]
    public void IcrSteersTowardTheLookAheadPointAndDrawsIt()
    {
        Play(1, true);
        PlaceOnDiagonal(300, 0f, 0.2f, 0f);
        player.Execute("1");
        // Rear midpoint nearest point 297, look-ahead point 302 at (0.2, 2.193) in the car's
        // frame: k = 12.12, atan(2.5/k) = 11.65 degrees to the right.
        Near(11.65f, Kinematic.SteeringFrontLeft, 0.05f);
        // Both front wheels take the same angle.
        Assert.Equal(Kinematic.SteeringFrontLeft, Kinematic.SteeringFrontRight);
        // The ActualBall clone marks look-ahead point 302 at x = 302/3.
        Near(302f / 3f, Clone("ActualBall").x);
        Assert.Equal(10001, player.scene.controller.line.positionCount);
        // The same offset to the right gives the mirrored angle.
        PlaceOnDiagonal(300, 0f, -0.2f, 0f);
        player.Execute("1");
        Near(-11.65f, Kinematic.SteeringFrontLeft, 0.05f);
    }

    [Fact]
    public void KeypointSteeringAdvancesWithin3MetresAndSnapsOntoThePath()
    {
        Play(1, false);
        // The front midpoint 0.96 m from keypoint 0 (point 20): it moves on to point 40.
        PlaceOnDiagonal(18, -1.25f, 0.2f, 0f);
        player.Execute("1");
        Near(40f / 3f, Clone("ActualBall").x);
        // A fifth of the way to point 40 lies nearest point 22: atan2(0.2, 1.886).
        Near(22f / 3f, Clone("keyBall").x);
        Near(22f / 3f, Clone("keyBall").z);
        Near(6.05f, Kinematic.SteeringFrontLeft, 0.05f);
        // line2 is set to two positions.
        Assert.Equal(2, player.scene.controller.line2.positionCount);
    }

    [Fact]
    public void KeypointStaysBeyond3MetresAndNeverPassesTheLast()
    {
        Play(1, false);
        // The front midpoint sits on point 40, 9.43 m past keypoint point 20, so after 3 steps the
        // keypoint has still not moved on.
        PlaceOnDiagonal(40, -1.25f, 0f, 0f);
        player.Execute("3");
        Near(20f / 3f, Clone("ActualBall").x);
        // Putting the front on points 20, 40, ... with the last at 599 (620 is held to 599) keeps
        // it within 3 m each step, so the keypoint advances each time. It must stop at point 599,
        // and an index past the path would show as a logged exception.
        for (int k = 1; k <= 31; k++)
        {
            PlaceOnDiagonal(Math.Min(20 * k, 599), -1.25f, 0f, 0f);
            player.Execute("1");
        }
        Near(599f / 3f, Clone("ActualBall").x);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SteeringIsClampedTo36Degrees(bool useICR)
    {
        Play(1, useICR);
        // A 3 m offset asks for more than the limit, so both methods give exactly +36, then -36 on
        // the right wheel for the other side.
        PlaceOnDiagonal(300, 0f, 3f, 0f);
        player.Execute("1");
        Assert.Equal(36f, Kinematic.SteeringFrontLeft);
        PlaceOnDiagonal(300, 0f, -3f, 0f);
        player.Execute("1");
        Assert.Equal(-36f, Kinematic.SteeringFrontRight);
    }

    [Fact]
    public void RunLogHasOneLinePerStepFlushedAtQuit()
    {
        Play(1, true);
        // One vehicle width (1.5 m) to the left of point 300, going 2 m/s.
        PlaceOnDiagonal(300, 0f, 1.5f, 2f);
        player.Execute("3");
        float torque = Kinematic.TorqueRearLeft;
        player.Quit();
        string[] log = File.ReadAllLines("CarLog.txt");
        // Three steps give three lines, read only after Quit.
        Assert.Equal(3, log.Length);
        string[] fields = log[2].Split("; ");
        Assert.Equal(6, fields.Length);
        // Field 0 is time, 3 * 0.02. Field 1 is the car's x, 100 - 1.5 * 0.7071 = 98.94. Field 4
        // is the set speed, and field 5 the last rear torque.
        Near(0.06f, float.Parse(fields[0]));
        Near(100f - 1.5f * Mathf.Sqrt(0.5f), float.Parse(fields[1]));
        Near(-1f, float.Parse(fields[3]));
        Near(2f, float.Parse(fields[4]));
        Assert.Equal(torque, float.Parse(fields[5]));
    }

    [Fact]
    public void WheelsTakeSteeringAndTorqueByTagAndVisualsFollow()
    {
        Play(1, true);
        PlaceOnDiagonal(300, 0f, 0.2f, 0f);
        player.Execute("1");
        WheelCollider[] wheels = player.scene.wheels;
        // Steering goes only to the front wheels and torque only to the rear ones, each matched by
        // its tag.
        Assert.Equal(Kinematic.SteeringFrontLeft, wheels[0].steerAngle);
        Assert.Equal(Kinematic.SteeringFrontRight, wheels[1].steerAngle);
        Assert.Equal(0f, wheels[0].motorTorque);
        Assert.Equal(0f, wheels[3].steerAngle);
        Assert.Equal(Kinematic.TorqueRearRight, wheels[3].motorTorque);
        Transform visual = wheels[0].transform.GetChild(0);
        Near(wheels[0].transform.position.x, visual.position.x);
        // The visual's forward is turned into the car's frame, and atan2(x, z) in degrees gives
        // its yaw there, which must equal steerAngle.
        Vector3 heading = player.scene.car.transform.InverseTransformDirection(visual.rotation * new Vector3(0f, 0f, 1f));
        Near(wheels[0].steerAngle, Mathf.Atan2(heading.x, heading.z) * Mathf.Rad2Deg);
    }

    [Theory]
    [InlineData(true, "USING ICR METHOD")]
    [InlineData(false, "USING HEURISTIC METHOD")]
    public void PanelShowsTheGainsAndMethod(bool useICR, string label)
    {
        Play(1, useICR);
        // The only output so far is the load line: each InputField's text, then the method label.
        Assert.Equal("MaxVel=3 Acc=3 Dec=5 kp_value=1000 kd_value=50 ki_value=0 Lookahead_value=5 prop_value=0.2 | " + label,
            output.ToString().Trim());
        // The lateral camera starts on top, and the hide button starts hidden.
        Assert.Equal("Lateral_Camera", player.scene.TopCamera().gameObject.name);
        Assert.False(player.scene.panel.Hide_button.activeSelf);
    }

    [Fact]
    public void PanelShowsTheTuningOfThePathChosen()
    {
        Play(0, true);
        // Flag 0 puts its own look-ahead and proportion on the panel.
        Assert.Contains("Lookahead_value=100 prop_value=0.6 |", output.ToString());
    }

    [Fact]
    public void PanelEditsAreUsedFromTheNextStep()
    {
        Play(1, true);
        player.Execute("kp_value 800");
        player.Execute("Lookahead_value 7");
        player.Execute("Update_parameters");
        Assert.Equal(800f, Controller.kp);
        Assert.Equal(7, Controller.ahead_Step);
        player.Execute("10");
        // With kp 800, the 10-step reference 0.6 at rest gives 800 * 0.6 = 480.
        Near(480f, Kinematic.TorqueRearLeft, 0.1f);
    }

    [Fact]
    public void IntegralTorqueIsTheSameForBothWheelsAndTheLog()
    {
        Play(1, true);
        player.Execute("ki_value 100");
        player.Execute("Update_parameters");
        player.Execute("2");
        Assert.Equal(Kinematic.TorqueRearLeft, Kinematic.TorqueRearRight);
        // vr 0.06 then 0.12 at rest: kp*0.12 + ki*(0.06 + 0.12)*0.02.
        Near(120.36f, Kinematic.TorqueRearLeft, 0.001f);
        player.Quit();
        // Index 1 is the second step's line, which logs the same torque.
        Assert.Equal(Kinematic.TorqueRearLeft, float.Parse(File.ReadAllLines("CarLog.txt")[1].Split("; ")[5]));
    }

    [Fact]
    public void UnparsableFieldsKeepTheirValueAndTheOthersApply()
    {
        Play(1, true);
        player.Execute("kp_value 800");
        // An empty text, "abc" and the non-integer "7.5" leave ki, kd and ahead_Step at their
        // defaults, while kp and prop still apply.
        player.Execute("ki_value");
        player.Execute("kd_value abc");
        player.Execute("Lookahead_value 7.5");
        player.Execute("prop_value 0.4");
        player.Execute("Update_parameters");
        Assert.DoesNotContain("Exception", output.ToString());
        Assert.Equal(800f, Controller.kp);
        Assert.Equal(0f, Controller.ki);
        Assert.Equal(50f, Controller.kd);
        Assert.Equal(5, Controller.ahead_Step);
        Assert.Equal(0.4f, Controller.pro_p);
    }

    [Theory]
    [InlineData("Lateral_Click", "Lateral_Camera", false)]
    [InlineData("TopView_Click", "TopView_Camera", false)]
    [InlineData("Front_Click", "Front_Camera", false)]
    [InlineData("Inside_Click", "Inside_Camera", true)]
    public void CameraButtonsPutTheirCameraOnTop(string handler, string camera, bool hideShown)
    {
        Play(1, true);
        // Inside_Click runs first, so every other case must take the top spot away from the inside
        // camera.
        player.Execute("Inside_Click");
        player.Execute(handler);
        Assert.Equal(camera, player.scene.TopCamera().gameObject.name);
        Parameter_Control panel = player.scene.panel;
        Assert.Equal(1f, player.scene.TopCamera().depth);
        // The depths add up to 1 and the chosen camera has 1. The hide button is shown only for
        // the inside camera.
        Assert.Equal(1f, panel.Lateral_Camera.depth + panel.TopView_Camera.depth + panel.Front_Camera.depth + panel.Inside_Camera.depth);
        Assert.Equal(hideShown, panel.Hide_button.activeSelf);
    }

    [Fact]
    public void SpeedDisplayShowsSpeedAndFillNeverBelowZero()
    {
        Play(1, true);
        player.Execute("car 0 0 45 2");
        player.Execute("1");
        Assert.Equal("2", player.scene.panel.Actualvelocity.text);
        // A speed of 2 fills half the gauge. At -1, Image.fillAmount clamps the fill to 0.
        Assert.Equal(0.5f, player.scene.panel.Speed.fillAmount);
        player.Execute("car 0 0 45 -1");
        player.Execute("1");
        Assert.Equal("-1", player.scene.panel.Actualvelocity.text);
        Assert.Equal(0f, player.scene.panel.Speed.fillAmount);
    }

    [Fact]
    public void RestartLoadsTheSceneAgainAndKeepsStatics()
    {
        Play(1, true);
        player.Execute("kp_value 800");
        player.Execute("Update_parameters");
        player.Execute("5");
        GameObject oldCar = player.scene.car;
        // RestartGame asks for a scene load, which Execute carries out at once through EndOfFrame.
        // The reload clears live, so the old car is gone.
        player.Execute("RestartGame");
        Assert.NotSame(oldCar, player.scene.car);
        Assert.DoesNotContain(oldCar, GameObject.live);
        // The newest load line still shows kp 800, because statics survive the reload.
        Assert.Contains("kp_value=800", output.ToString().Split('\n').Last(l => l.Length > 0));
        Assert.Equal(-20f, player.scene.car.transform.position.x);
        player.Execute("1");
        // Time is not reset: 5 steps reach 0.10, and one more gives 0.12.
        Near(0.12f, Time.time, 0.0001f);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void ExitQuitsAndClosesTheLog()
    {
        Play(1, true);
        player.Execute("4");
        player.Execute("DoExitGame");
        Assert.False(player.running);
        // DoExitGame stops the player, and the quit leaves one log line for each of the 4 steps.
        Assert.Equal(4, File.ReadAllLines("CarLog.txt").Length);
    }
}
