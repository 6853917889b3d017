/*
 * Tests DealDamage, Health, Throwing, TriggerParent and CharacterMotor on objects built in code,
 * with each test starting from Engine.Reset so nothing carries over from another test. Body makes
 * a gravity-free rigidbody, so any velocity it gains comes from the code under test. Recorder
 * keeps the messages that TriggerParent sends, and Walker calls MoveTo and then ManageSpeed on
 * every fixed step.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's own classes that the first commit called but did not hold.</summary>
public class BuildTests
{
    private static GameObject Body(string name, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<Rigidbody>().useGravity = false;
        return go;
    }

    [Fact]
    public void AttackLowersHealthAndPushesAwayUnlessTheShieldIsOn()
    {
        Engine.Reset();
        GameObject attacker = new GameObject("Attacker");
        DealDamage damage = attacker.AddComponent<DealDamage>();
        GameObject victim = Body("Victim", new Vector3(2, 0, 0));
        Health health = victim.AddComponent<Health>();
        Throwing throwing = victim.AddComponent<Throwing>();

        // The attacker is at the origin and the victim at x = 2. The expected result is health 7
        // and a velocity of (5, 1, 0), which is a push along +x away from the attacker with an
        // upward part.
        damage.Attack(victim, 3, 1, 5);
        Assert.Equal(7, health.currentHealth);
        Assert.Equal(new Vector3(5, 1, 0), victim.rigidbody.velocity);

        throwing.PlayerWantToUseShield = true;
        // The step lets Throwing act on the shield flag before the second attack. Health and
        // velocity keep their earlier values, which shows that this attack changed nothing.
        Engine.Step();
        damage.Attack(victim, 3, 1, 5);
        Assert.Equal(7, health.currentHealth);
        Assert.Equal(new Vector3(5, 1, 0), victim.rigidbody.velocity);
    }

    [Fact]
    public void TriggerChildReportsToItsParentAndNotifyThisOnlyWhileEnabled()
    {
        Engine.Reset();
        GameObject parent = new GameObject("Parent");
        Recorder toParent = parent.AddComponent<Recorder>();
        GameObject other = new GameObject("Other");
        Recorder toOther = other.AddComponent<Recorder>();
        GameObject child = new GameObject("Child");
        child.transform.parent = parent.transform;
        child.AddComponent<BoxCollider>().isTrigger = true;
        TriggerParent trigger = child.AddComponent<TriggerParent>();
        trigger.notifyThis = other.transform;
        GameObject ball = Body("Ball", new Vector3(5, 0, 0));
        ball.AddComponent<BoxCollider>();

        // The ball starts at x = 5 and is moved onto the trigger, so the 0.05 s run produces an
        // entry for it.
        ball.transform.position = Vector3.zero;
        Engine.Run(0.05f);
        Assert.Same(trigger, toParent.child);
        Assert.Same(trigger, toOther.enterFor);
        Assert.Same(ball, trigger.hitObject);

        // Both recorders are cleared and the trigger is disabled before the ball moves out and
        // back in, which gives a fresh entry. Both recorders staying null shows that a disabled
        // TriggerParent reports nothing.
        toParent.child = toOther.enterFor = null;
        trigger.enabled = false;
        ball.transform.position = new Vector3(5, 0, 0);
        Engine.Run(0.05f);
        ball.transform.position = Vector3.zero;
        Engine.Run(0.05f);
        Assert.Null(toParent.child);
        Assert.Null(toOther.enterFor);
    }

    [Fact]
    public void MotorBringsABodyToAPointWithinStopDistanceNeverAboveMaxSpeed()
    {
        Engine.Reset();
        GameObject body = Body("Body", Vector3.zero);
        Walker walker = body.AddComponent<Walker>();
        walker.destination = new Vector3(10, 0, 0);
        float fastest = 0;
        for (int i = 0; i < 300; i++)
        {
            Engine.Step();
            fastest = Mathf.Max(fastest, body.rigidbody.velocity.magnitude);
        }
        // The limit of 4.001 allows for float error above the speed 4 passed to ManageSpeed. The
        // last check shows the body comes to rest instead of passing the point.
        Assert.True(fastest <= 4.001f, "speed " + fastest);
        Assert.True(Vector3.Distance(body.transform.position, walker.destination) <= 1f, "at " + body.transform.position);
        Assert.True(body.rigidbody.velocity.magnitude < 0.05f);
    }

    public class Recorder : MonoBehaviour
    {
        public TriggerParent child, enterFor;
        void OnTriggerChild(TriggerParent t) { child = t; }
        void OnTriggerEnterFor(TriggerParent t) { enterFor = t; }
    }

    /// <summary>Drives the motor as PlayerMove does, each fixed step.</summary>
    public class Walker : MonoBehaviour
    {
        public Vector3 destination;
        /// <summary>
        /// The motor is added on the first fixed step if it is absent, so the tests need no setup
        /// for it.
        /// </summary>
        void FixedUpdate()
        {
            CharacterMotor motor = GetComponent<CharacterMotor>() ?? gameObject.AddComponent<CharacterMotor>();
            motor.MoveTo(destination, 30, 1, true);
            motor.ManageSpeed(5, 4, true);
        }
    }
}
