/*
 * Rescue shows the claw, turns on the position constraint and opens both arms. It then drops the
 * claw from local height 10 to 2 in 0.1 seconds and closes the arms to the grip angle. Bye
 * releases the constraint, reopens the arms and raises the claw to height 15 over one second
 * before hiding it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Animations;

public class RescueArm : MonoBehaviour
{
    /// 開閉角度
    [SerializeField] float openAngle = 40;
    /// 掴んでいるときの角度
    [SerializeField] float handleAngle = 20;
    [SerializeField] Animator animator;
    [SerializeField] PositionConstraint playerConstraint;

    /// 腕
    [SerializeField] Transform arm1, arm2;

    void Start(){
        gameObject.SetActive(false);
    }

    [ContextMenu("rescueAnimation")]
    public void Rescue(){
        gameObject.SetActive(true);
        playerConstraint.constraintActive = true; 
        // The arms mirror each other around Z, so one angle sets both.
        arm1.localRotation = Quaternion.Euler(0, 0, openAngle);
        arm2.localRotation = Quaternion.Euler(0, 0, -openAngle);
        transform.localPosition = Vector3.up * 10;
        transform.DOLocalMoveY(2, 0.1f).OnComplete(() =>{
            arm1.localRotation = Quaternion.Euler(0, 0, handleAngle);
            arm2.localRotation = Quaternion.Euler(0, 0, -handleAngle);
        });
    }

    [ContextMenu("Bye")]
    public void Bye(){
        playerConstraint.constraintActive = false; 
        arm1.localRotation = Quaternion.Euler(0, 0, openAngle);
        arm2.localRotation = Quaternion.Euler(0, 0, -openAngle);
        transform.DOLocalMoveY(15, 1)
        .SetEase(Ease.InCubic)
        .OnComplete(() =>{
            gameObject.SetActive(false);
        });
    }
}
