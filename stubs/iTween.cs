// Stand-in for the iTween tween library, not iTween itself: MoveTo and ShakePosition on the object's
// local position over game time. Every ease type runs as linear.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 from, to, amount;
    private float time, delay, elapsed;
    private bool shake, running;

    public static Hashtable Hash(params object[] args) {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>Moves to "position" over "time"; a newer tween on the same object replaces the older.</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Begin(target, args, false);

    /// <summary>Jitters the position by up to "amount" for "time" after "delay", then puts it back.</summary>
    public static void ShakePosition(GameObject target, Hashtable args) => Begin(target, args, true);

    private static void Begin(GameObject target, Hashtable args, bool shake) {
        iTween tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        if (tween.running && tween.shake) {
            target.transform.localPosition = tween.from;
        }
        tween.shake = shake;
        tween.from = target.transform.localPosition;
        tween.to = args.ContainsKey("position") ? (Vector3)args["position"] : tween.from;
        tween.amount = args.ContainsKey("amount") ? (Vector3)args["amount"] : Vector3.zero;
        tween.time = System.Convert.ToSingle(args["time"]);
        tween.delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0;
        tween.elapsed = 0;
        tween.running = true;
    }

    private void Update() {
        if (!running || (elapsed += Time.deltaTime) < delay) {
            return;
        }
        float t = Mathf.Clamp((elapsed - delay) / time, 0, 1);
        running = t < 1;
        if (!shake) {
            transform.localPosition = from + (to - from) * t;
        }
        else if (running) {
            transform.localPosition = from + new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z));
        }
        else {
            transform.localPosition = from;
        }
    }
}
