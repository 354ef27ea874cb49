/*
 * Abstract base for loader workers: holds a blueprint string, a PartInfo list and a Done flag, and
 * declares the load, install, progress and release steps that subclasses supply; OnComplate
 * delivers an int key when a load completes.
 */
using UnityEngine;
using System.Collections.Generic;

//加载worker的基类
public abstract class Worker
{
    public string blueprint;
    public List<PartInfo> part;
    public bool Done;

    public delegate void OnComplate(int key);

    public abstract Object Install ();
    public abstract void Uninstall ();
    public abstract void Free ();
    public abstract float GetProgress ();
    public abstract void Compalte(int key);
    public abstract bool StartLoad (string path, string name, System.Type type, Worker.OnComplate complate);
    public abstract void ChgLevel ();
    public abstract bool Validity ();
    public abstract Object GetObjFromMem ();
}
