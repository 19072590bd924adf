/*
 * Declares void callback delegates for completion notifications, differing in which sender,
 * context, result and data parameters they pass.
 */
using UnityEngine;

public delegate void OnDoneMethod();
public delegate void OnDoneMethod_S<T>(T Sender);
public delegate void OnDoneMethod_R(bool Result);
public delegate void OnDoneMethod_R<T>(T Result);
public delegate void OnDoneMethod_SR<TS, TR>(TS Sender, TR Result);
public delegate void OnDoneMethod_C<T>(T Context);
public delegate void OnDoneMethod_SCR<TS, TC, TR>(TS Sender, TC Context, TR Result);
public delegate void OnDoneMethod_RD<T>(bool Result, T Data);
public delegate void OnDoneMethod<TS, TC>(TS Sender, TC Context);
