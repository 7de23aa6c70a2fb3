/*
 * Registers the holder's view child as an EasyBinding root once at setup, and again after every
 * scene load.
 */
using Assets.TK2DEasyBinding.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fx
{
	public abstract class AbstractViewHolder<T> : AbstractHolder<T>  where T : Component
    {
	    protected override void OnSetupDone()
	    {
		    // can't use <AbstractMonoView<T>>, it will destroy ExitMenus with doubles
		    EasySingleton<EasyBinding>.Instance.AddRoot(_childTransform.gameObject);
		    
		    // The handler is added each time setup creates the view and is never removed.
		    SceneManager.sceneLoaded += (scene, mode) =>
		    {
				EasySingleton<EasyBinding>.Instance.AddRoot(_childTransform.gameObject);
		    };
	    }
    }
}
