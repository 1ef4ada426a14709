/*
 * Loops a gentle swell: the object rises and shifts toward an offset while widening slightly, then
 * returns to the position and scale captured in Start.
 */
using UnityEngine;

public class anim_water : MonoBehaviour
{
    private Vector3 v3_eu = new Vector3(0, 0, -0.5f);
    private Transform tr;
    private Vector3 v3_posDef, v3_pos;
    private Vector3 v3_scaleDef, v3_scale;
    private bool up = true;

    // Use this for initialization
    void Start()
    {
        tr = transform;
        v3_posDef = tr.position;      
        v3_scaleDef = tr.localScale;
        v3_pos = v3_posDef + new Vector3(0.1f, 0.25f, 0.1f);
        v3_scale = v3_scaleDef + new Vector3(0.05f, 0, 0.05f);
    }
	
    // Update is called once per frame
    void Update()
    {
        // A phase flips only when both position and scale land exactly on their targets, which
        // MoveTowards allows. Position covers about 0.29 units at 0.5 per second (about 0.6 s),
        // while scale covers about 0.07 at 0.025 per second (about 2.8 s), so scale sets each
        // half-cycle's length.
        if (up)
        {
            tr.position = Vector3.MoveTowards(tr.position, v3_pos, Time.deltaTime * 0.5f);
            tr.localScale = Vector3.MoveTowards(tr.localScale, v3_scale, Time.deltaTime * 0.025f);
            if (tr.position == v3_pos && tr.localScale == v3_scale) up = false;
        }
        else
        {
            tr.position = Vector3.MoveTowards(tr.position, v3_posDef, Time.deltaTime * 0.5f);
            tr.localScale = Vector3.MoveTowards(tr.localScale, v3_scaleDef, Time.deltaTime * 0.025f);
            if (tr.position == v3_posDef && tr.localScale == v3_scaleDef) up = true;
        }
    }    
}
