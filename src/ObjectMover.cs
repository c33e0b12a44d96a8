/*
 * Moves a fixed pool of transforms by speed each frame, like a conveyor. The oldest active object
 * is hidden once it passes removePoint. Whenever the newest passes createNewPoint, the next pool
 * object, picked round-robin, is reset to spawnPoint. Start tweens speed toward toSpeed and spawns
 * the first object; comparePosition, which by default compares x only, decides both passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;

public class ObjectMover : CacheBehaviour
{
	public Transform[] objects;
    public Vector3 spawnPoint, removePoint, createNewPoint, speed, toSpeed;
    public float speedChangeTime;
    public EaseType speedChangeType;

    int _nextPosition = -1;
    protected List<Transform> lObjects = new List<Transform>();

    public virtual int nextObject()
    {
        // Round-robin index: with 3 objects it goes 0, 1, 2, 0 and so on.
        return _nextPosition = (_nextPosition + 1) % objects.Length;
    }

    public virtual bool comparePosition(Vector3 first, Vector3 second)
    {
        return first.x < second.x;
    }

    public virtual bool checkForRemove(Transform t)
    {
        return comparePosition(t.localPosition, removePoint);
    }

    public virtual bool checkForAdd(Transform t)
    {
        return comparePosition(t.localPosition, createNewPoint);
    }

    public virtual void createNewElement()
    {
        int i = nextObject();
        // Removing the object first keeps a recycled object from appearing twice in the list.
        lObjects.Remove(objects[i]);
        objects[i].localPosition = spawnPoint;
        addObjectToList(objects[i]);
    }

    protected virtual void addObjectToList(Transform t)
    {
        t.gameObject.SetActive(true);
        lObjects.Add(t);
    }

    public virtual void removeElement()
    {
        lObjects[0].gameObject.SetActive(false);
        lObjects.RemoveAt(0);
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        HOTween.To(this, speedChangeTime, new TweenParms().Prop("speed", toSpeed).Ease(speedChangeType));
        Initialize();
    }

    public virtual void Initialize()
    {
        createNewElement();
    }
    
    protected virtual void Update()
    {
        foreach (Transform t in lObjects)
        {
            t.localPosition += speed * Time.deltaTime;
        }
        if (lObjects.Count > 0)
        {
            if (checkForRemove(lObjects.First()))
                removeElement();

            // A list emptied by the removal is refilled at once; a list already empty when the
            // frame starts is never refilled.
            if (lObjects.Count == 0 || checkForAdd(lObjects.Last()))
                createNewElement();
        }
    }
}
