/*
 * Wraps one ad unit of the ByteDance.Union mediation SDK behind a fluent API. GroMoreAD<T> keeps
 * the ready, playing and pending flags and the user callbacks. Each subclass builds SDK requests
 * in LoadUnit and PlayUnit, and routes SDK listener events into the public underscore methods.
 * Those methods update the flags and queue the user callbacks onto the Unity main thread through
 * UnityThread. A caller registers callbacks, then calls Load followed by Play after success, or
 * calls LoadAndPlay. GroMoreNativeData is the payload handed to every callback.
 */
using System;
using UnityEngine;
using ByteDance.Union;
using Newtonsoft.Json;

/// <summary>
/// Success events send Ret 0 with an empty message. Failures carry the SDK error code, or -1 where
/// a subclass passes it for fill failures and timeouts.
/// </summary>
public class GroMoreNativeData
{
    public int Ret;
    public string Message;
    public System.Object Data;

    public GroMoreNativeData(int code = 0, string message = "", System.Object data = null)
    {
        Ret = code;
        Message = message;
        Data = data;
    }

    public override string ToString()
    {
        // Data is serialized with Json.NET, so a null Data prints as "null".
        return $"Ret={Ret}, Message={Message}, Data={JsonConvert.SerializeObject(Data)}";
    }
}

/// <summary>
/// T is meant to be the concrete subclass itself, so chained calls keep its type. If T is any other
/// class, `this as T` yields null.
/// </summary>
public abstract class GroMoreAD<T> where T : class
{
    #region adunit
    /// <summary>
    /// The subclass's runtime type name, used only as a log prefix.
    /// </summary>
    private string _className;
    /// <summary>
    /// Set by a load success. It is cleared by play success, close and any failure, so each
    /// successful show needs a new Load.
    /// </summary>
    private bool _isReady;
    /// <summary>
    /// True from the SDK show event until close or failure. While it is true, both Load and Play
    /// are refused.
    /// </summary>
    private bool _isPlaying;
    /// <summary>
    /// True from Load until the SDK reports a load result, which blocks overlapping loads.
    /// </summary>
    private bool _isPending;
    /// <summary>
    /// Remembers whether LoadAndPlay started the load, so _loadSuccess knows to queue Play.
    /// </summary>
    private bool _autoPlay;
    public string UnitId = "";
    protected string _appId = "";
    /// <summary>
    /// Subclasses pass this as the accepted image size or express view size.
    /// </summary>
    protected Vector2Int _size;
    protected bool _express = true;
    /// <summary>
    /// Created in subclass constructors and cast to the SDK callback interfaces when requesting a
    /// load or show.
    /// </summary>
    protected GroMoreAdListener<T> _loadListener;
    protected GroMoreAdListener<T> _clickListener;
    protected abstract void LoadUnit();
    protected abstract void PlayUnit();

    public GroMoreAD(string appId, Vector2Int viewSize)
    {
        _appId = appId;
        _size = viewSize;
        _className = this.GetType().Name;
    }

    public T OnLoadFail(Action<GroMoreNativeData> callback)
    {
        _loadFailCallback = callback;
        return this as T;
    }

    public T OnLoadSuccess(Action<GroMoreNativeData> callback)
    {
        _loadSuccessCallback = callback;
        return this as T;
    }

    public T OnPlayFail(Action<GroMoreNativeData> callback)
    {
        _playFailCallback = callback;
        return this as T;
    }

    public T OnPlaySuccess(Action<GroMoreNativeData> callback)
    {
        _playSuccessCallback = callback;
        return this as T;
    }

    public T OnClick(Action<GroMoreNativeData> callback)
    {
        _clickCallback = callback;
        return this as T;
    }

    public T OnClose(Action<GroMoreNativeData> callback)
    {
        _closeCallback = callback;
        return this as T;
    }

    public T OnReward(Action<GroMoreNativeData> callback)
    {
        _rewardCallback = callback;
        return this as T;
    }

    public T SetExpress(bool express)
    {
        _express = express;
        return this as T;
    }

    public T Load(string unitId)
    {
        return Load(unitId, false);
    }

    public T LoadAndPlay(string unitId)
    {
        return Load(unitId, true);
    }

    /// <summary>
    /// Play checks the flags but does not change them; _isPlaying becomes true only when the SDK
    /// reports the show.
    /// </summary>
    public T Play()
    {
        if (_isReady == false)
        {
            MobileLog.Log("{0} Unit[{1}] is not loaded.", _className, UnitId);
            return this as T;
        }
        if (_isPlaying == true)
        {
            MobileLog.Log("{0} Unit[{1}] is playing.", _className, UnitId);
            return this as T;
        }
        MobileLog.Log("{0} Begin Play {1}", _className, UnitId);
        PlayUnit();
        return this as T;
    }

    /// <summary>
    /// Empty ids, a load still in flight, or a unit on screen all make Load log and return with no
    /// change. A ready but unplayed unit can be reloaded, which drops its readiness until the new
    /// result arrives.
    /// </summary>
    private T Load(string unitId, bool autoPlay)
    {
        if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(unitId))
        {
            MobileLog.Log("{0} AppId or UnitId is empty, AppId={1}, UnitId={2}", _className, _appId, unitId);
            return this as T;
        }
        if (_isPending == true)
        {
            MobileLog.Log("{0} Unit[{1}] is loading.", _className, UnitId);
            return this as T;
        }
        if (_isPlaying == true)
        {
            MobileLog.Log("{0} Unit[{1}] is playing.", _className, UnitId);
            return this as T;
        }
        // UnitId is replaced only after the guards pass, so the "is loading" log names the unit
        // already loading.
        UnitId = unitId;
        _isReady = _isPlaying = false;
        _isPending = true;
        _autoPlay = autoPlay;
        MobileLog.Log("{0} Begin load {1}", _className, UnitId);
        LoadUnit();
        return this as T;
    }
    #endregion

    #region event

    private Action<GroMoreNativeData> _loadFailCallback;
    public void _loadFail(string evt, int code, string msg)
    {
        // Clearing every flag lets the next Load through.
        _isReady = _isPlaying = _isPending = false;
        MobileLog.Log("{0}[{1}] {2} ErrCode={3}, ErrMsg={4}", _className, UnitId, evt, code, msg);
        InvokeOnUnityThread(_loadFailCallback, new GroMoreNativeData(code, msg));
    }

    private Action<GroMoreNativeData> _loadSuccessCallback;
    public void _loadSuccess()
    {
        // _isReady must be true before Play runs, whether Play is called directly by a listener or
        // queued below.
        _isPlaying = _isPending = false;
        _isReady = true;
        MobileLog.Log("{0}[{1}] load success.", _className, UnitId);
        InvokeOnUnityThread(_loadSuccessCallback, new GroMoreNativeData());
        // Play is queued like the callbacks, so PlayUnit runs on the main thread whatever thread the
        // SDK used for the load callback.
        if (_autoPlay == true)
        {
            UnityThread.QueueOnMainThread(() => Play());
        }
    }

    private Action<GroMoreNativeData> _playFailCallback;
    public void _playFail(string evt, int code, string msg)
    {
        _isReady = _isPlaying = _isPending = false;
        MobileLog.Log("{0}[{1}] {2} ErrCode={3}, ErrMsg={4}", _className, UnitId, evt, code, msg);
        InvokeOnUnityThread(_playFailCallback, new GroMoreNativeData(code, msg));
    }

    private Action<GroMoreNativeData> _playSuccessCallback;
    public void _playSuccess(string ecpm, string ritId, string ritName)
    {
        // Clearing _isReady means the same load cannot be shown twice; Play logs "not loaded"
        // until another Load succeeds.
        _isReady = _isPending = false;
        _isPlaying = true;
        MobileLog.Log("{0}[{1}] play success, ecpm={2}, ritId={3}, ritName={4}", _className, UnitId, ecpm, ritId, ritName);
        InvokeOnUnityThread(_playSuccessCallback, new GroMoreNativeData());
    }

    private Action<GroMoreNativeData> _clickCallback;
    public void _clicked()
    {
        MobileLog.Log("{0}[{1}] clicked.", _className, UnitId);
        InvokeOnUnityThread(_clickCallback, new GroMoreNativeData());
    }

    private Action<GroMoreNativeData> _closeCallback;
    public void _close()
    {
        // Close resets all flags, so Load is accepted again.
        _isReady = _isPlaying = _isPending = false;
        MobileLog.Log("{0}[{1}] closed.", _className, UnitId);
        InvokeOnUnityThread(_closeCallback, new GroMoreNativeData());
    }

    private Action<GroMoreNativeData> _rewardCallback;
    /// <summary>
    /// Flags are left as they are. The SDK reward info becomes the callback's Data, and its fields
    /// are logged first.
    /// </summary>
    public void _rewarded(ABUAdapterRewardAdInfo info)
    {
        MobileLog.Log("{0}[{1}] rewarded, {2}", _className, UnitId,
            "RewardName : " + info.rewardName
            + ", RewardAmount : " + info.rewardAmount
            + ", TradeId : " + info.tradeId
            + ", Verify : " + info.verify
            + ", VerifyByGroMoreS2S : " + info.verifyByGroMoreS2S
            + ", AdnName : " + info.adnName
            + ", Reason : " + info.reason
            + ", ErrorCode : " + info.errorCode
            + ", ErrorMsg : " + info.errorMsg
            + ", RewardType : " + info.rewardType
            + ", RewardPropose : " + info.rewardPropose);
        InvokeOnUnityThread(_rewardCallback, new GroMoreNativeData(0, "", info));
    }

    /// <summary>
    /// A null callback is skipped, so unregistered events cost nothing. The data is captured and
    /// delivered later on the main thread.
    /// </summary>
    private void InvokeOnUnityThread(Action<GroMoreNativeData> act, GroMoreNativeData data)
    {
        if(act == null)
        {
            return;
        }
        UnityThread.QueueOnMainThread(() =>
        {
            act.Invoke(data);
        });
    }
    #endregion
}

public class GroMoreAdListener<T>
{
    protected T ADEntity;

    public GroMoreAdListener(T ad)
    {
        ADEntity = ad;
    }
}
