/*
 * Moves a direction marker along a path's points at a fixed speed. It turns at each point, shows
 * the sprite for its main direction of travel, and deactivates itself at the last point. StartGame
 * places it on the first point heading for the second. Update steps it forward and treats a
 * growing distance to the target point as having passed it.
 */
using UnityEngine;
using System.Collections.Generic;


public class WayArrow : MonoBehaviour {
    //images to be set by designer
    public List<EnemySpriteSet> listSpriteSet;

    Way way;
    public Sprite spriteRight, spriteLeft, spriteTop, spriteBottom;

    [HideInInspector]
    public Vector3 vForward = Vector3.zero;

    float fSpeed;
    int iPointTarget;

    SpriteRenderer spriteRenderer;

    void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// The renderer is fetched here as well, because a pooled object that is activated and started
    /// in the same frame has not run Start yet.
    /// </summary>
    public void StartGame(float fSpeed, Way way) {
        if (spriteRenderer == null) {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        this.way = way;
        this.fSpeed = fSpeed;
        // The target starts at point 0 while the arrow already sits there, so the first move
        // overshoots it, snaps back onto point 0 and then targets point 1.
        this.iPointTarget = 0;
        UpdatePositionForNewPoint(0);
    }

    // Update is called once per frame
    void Update() {
        if (Level.ins.bPaused)
            return;

        float fDistanceCurrent = Vector3.Distance(transform.position, way.listPoints[iPointTarget].transform.position);

        transform.position += vForward * GetCurrentSpeed() * Time.deltaTime;

        float fDistanceAfterMove = Vector3.Distance(transform.position, way.listPoints[iPointTarget].transform.position);

        // A growing distance means the target was passed: the arrow snaps onto it and heads for
        // the next point, or is deactivated at the last one.
        if (fDistanceAfterMove > fDistanceCurrent) {
            //reached first, switch to next
            if (iPointTarget == way.listPoints.Length - 1) {
                RemoveFromGame(true);
            }
            else {
                UpdatePositionForNewPoint(iPointTarget);
                iPointTarget++;
            }
        }
    }

    public float GetCurrentSpeed() {
        return fSpeed;
    }

    void RemoveFromGame(bool bEndOfWay) {
        gameObject.SetActive(false);
    }

    void UpdatePositionForNewPoint(int iPoint) {
        // Point iPoint+1 has to exist, so a path needs at least two points; the heading is
        // flattened to the XY plane before it is normalized.
        vForward = way.listPoints[iPoint + 1].transform.position - way.listPoints[iPoint].transform.position;
        vForward.z = 0;
        transform.position = Level.GetFixedPosZ(way.listPoints[iPoint].transform.position);
        vForward = vForward.normalized;

        //update sprite
        if (Mathf.Abs(vForward.x) > Mathf.Abs(vForward.y)) {
            if (vForward.x > 0) {
                spriteRenderer.sprite = spriteRight;
            }
            else {
                spriteRenderer.sprite = spriteLeft;
            }
        }
        else {
            if (vForward.y > 0) {
                spriteRenderer.sprite = spriteTop;
            }
            else {
                spriteRenderer.sprite = spriteBottom;
            }
        }

    }
}
