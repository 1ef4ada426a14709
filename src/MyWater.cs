/*
 * Moves the object back and forth between pos1 and pos2, easing toward tpos and switching target
 * once it is within dis of it.
 */
using UnityEngine;

public class MyWater : MonoBehaviour
{
    public Vector3 pos1;
    public Vector3 pos2;
    public Vector3 tpos;
    public float speed;
    public float dis;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Vector3.Distance(tpos, transform.position) <= dis)
        {
            // Any tpos other than pos1 switches to pos1.
            if (tpos == pos1) tpos = pos2;
            else tpos = pos1;
        }
        transform.position = Vector3.Lerp(transform.position, tpos, Time.deltaTime * speed);
    }

    public void Move()
    {

    }
}
