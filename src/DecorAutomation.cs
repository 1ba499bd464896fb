/*
 * On start, turns each direct child about the vertical axis by its sideways offset. In each late
 * update, shrinks the whole object the further it sits behind world z = 0, and restores full size
 * at or in front of that plane.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class DecorAutomation : MonoBehaviour
{
    [Header("Decor Rotation Setup")]
    [SerializeField] float MaximumChildPosition = 6;
    [SerializeField] float MaximumChildRotation = 30;
    float CurrentChildPosition;

    [Header("Decor Scale Setup")]
    [SerializeField] float MaxDistance = 102;
    float CurrentScale = 1;

    private List<GameObject> children = new();

    void Start()
    {
        GetComponentsInChildren<Transform>();
        
        foreach (Transform child in transform)
        {
            // With the defaults 6 and 30, a child at x = 3 gets 15 degrees, negated to −15 below,
            // so children on opposite sides turn opposite ways.
            float childAnimationPercent = child.transform.localPosition.x / MaximumChildPosition * MaximumChildRotation;
            childAnimationPercent *= -1;
            // This sets world rotation, so any rotation of the parent is replaced rather than
            // added.
            child.transform.rotation = Quaternion.Euler(new(0, childAnimationPercent, 0));
        }
    }

    private void LateUpdate()
    {
        if (transform.position.z>=0)
        {
            transform.localScale = new(1, 1, 1);
            return;
        }

        // With MaxDistance 102, a position of z = −51 gives scale 0.5, and z = −102 gives 0.
        CurrentScale = 1 - Mathf.Abs(transform.position.z / MaxDistance);

        transform.localScale = new(CurrentScale, CurrentScale, CurrentScale);
    }
}
