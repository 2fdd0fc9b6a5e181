/*
 * Registers this component as a global I2 Localization parameter source and offers a helper that
 * sets one parameter on a target object, adding its Localize and LocalizationParamsManager
 * components when absent, then relocalizes it. GetParameterValue returns null for every name, so
 * it supplies no values itself.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class SBJB2TELocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
{
	public static bool isLoaded = false;

	private static SBJB2TELocalizationParamsManager instance = null;
	public static SBJB2TELocalizationParamsManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		// Only the first instance becomes the singleton and survives scene loads; later copies are
		// not stored.
		if (instance == null) 
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}	

	// Use this for initialization
	void Start () 
	{
		Debug.Log ("<b>[LocalizationParamsManager]</b> initialized");
		isLoaded = true;
	}

	public void OnEnable()
	{
		// The Contains check stops duplicate registration when the object is re-enabled.
		if (!LocalizationManager.ParamManagers.Contains(this))
		{
			LocalizationManager.ParamManagers.Add(this); 
			LocalizationManager.LocalizeAll(true);
		}
	}
	
	public void OnDisable()
	{
		LocalizationManager.ParamManagers.Remove(this);
	}

	public void SetLocalParameterValue(GameObject _target, string _TermName, string _sParamName, string _sValue)
	{
		Localize oLocalize = _target.GetComponent<Localize>();
		if(oLocalize == null)
		{
			oLocalize = _target.AddComponent<Localize>();
			// The term is set only on a newly added Localize; an existing one keeps its own term
			// and _TermName is ignored.
			oLocalize.Term = _TermName;
		}

		LocalizationParamsManager oParamManager = _target.GetComponent<LocalizationParamsManager>();
		if(oParamManager == null)
		{
			oParamManager = _target.AddComponent<LocalizationParamsManager>();
		}
		
		oParamManager.SetParameterValue(_sParamName, _sValue, true);
		// Forced relocalization makes the target show the new value at once.
		oLocalize.OnLocalize(true);
	}

	public virtual string GetParameterValue ( string ParamName )
	{
		return null;
	}
}
