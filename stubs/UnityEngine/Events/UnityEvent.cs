// Stand-in for Unity's events (UnityEngine.Events): listener lists invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

[Serializable]
public class UnityEvent
{
    List<UnityAction> calls = new();
    public void AddListener(UnityAction call) => calls.Add(call);
    /// <summary>
    /// Removes one match only; Unity removes every listener with that target and method.
    /// </summary>
    public void RemoveListener(UnityAction call) => calls.Remove(call);
    public void RemoveAllListeners() => calls.Clear();
    public void Invoke() { foreach (var c in calls.ToArray()) c(); }
}

[Serializable]
public class UnityEvent<T0>
{
    List<UnityAction<T0>> calls = new();
    public void AddListener(UnityAction<T0> call) => calls.Add(call);
    public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
    public void RemoveAllListeners() => calls.Clear();
    public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
}
