/*
 * Draws a laser beam from lineOrigin along its forward axis and uses it to charge light bulbs.
 * Each frame a ray is cast up to 300 units, the beam is stretched to the hit or to its default
 * length, and the hit marker is placed at the end. When the struck rigidbody carries a
 * FaceGym.LightBulb, Charge is called at most once every 0.03 s of level time.
 */
using UnityEngine;

public class LaserPointer : MonoBehaviour
{
    [SerializeField] private Transform lineOrigin;
    [SerializeField] private Renderer rnd;
    [SerializeField] private Renderer hitPointRnd;
    [SerializeField] private Shader unlit;
    [SerializeField] private GameObject hitPoint;

    FaceGym.PropertyManager pm { get { return FaceGym.PropertyManager.instance; } }

    float lastShootTime = 0;
    float lineLength_Default = 100;
    float lineLength_Hit;
    RaycastHit hit;
    Ray ray;

    /// <summary>
    /// Each renderer gets its own unlit material, so changing one colour leaves the other and the
    /// source shader untouched.
    /// </summary>
    private void Start()
    {
        rnd.material = new Material(unlit);
        rnd.material.color = pm.Colors[FaceGym.ColorIndex.LightBulb];

        hitPointRnd.material = new Material(unlit);
        hitPointRnd.material.color = pm.Colors[FaceGym.ColorIndex.LightBulb];

        lineOrigin.localScale = new Vector3(0.5f, 0.5f, lineLength_Default);
    }

    void Update()
    {

        // Send ray
        ray = new Ray(lineOrigin.position, lineOrigin.forward);
        // On a miss the out hit is default, so its rigidbody is null and the branch below is
        // taken.
        Physics.Raycast(ray, out hit, 300);

        // No Collided object    
        if (hit.rigidbody == null)
        {
            // A z-scale of 100 matches the 1-unit marker offset below, since hit lengths are
            // scaled by 100 per unit.
            lineOrigin.localScale = new Vector3(0.5f, 0.5f, lineLength_Default);
            hitPointRnd.transform.position = lineOrigin.position + lineOrigin.forward;
            return;
        }

        // modify hitPoint
        lineLength_Hit = Vector3.Distance(lineOrigin.position, hit.point) * 100;

        lineOrigin.localScale = new Vector3(0.5f, 0.5f, lineLength_Hit);
        hitPointRnd.transform.position = hit.point;


        // Light Bulb Interuption
        var lb = hit.rigidbody.gameObject.GetComponent<FaceGym.LightBulb>();
        if (lb == null) return;

        // Frames less than 0.03 s after the last charge skip Charge.
        if (Time.timeSinceLevelLoad - lastShootTime < 0.03f) return;
        lastShootTime = Time.timeSinceLevelLoad;
        lb.Charge();
    }
}
