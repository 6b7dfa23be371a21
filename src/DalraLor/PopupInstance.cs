/*
 * Drives one shown cross-promo popup from Init to close. CrossPromoPopup checks the prefab with
 * ValidatePrefab, then calls Init on each clone. Init rewinds the tweens, holds back the outro
 * ones and starts localising labels from a text asset in the promo's bundle. PlayOutro runs the
 * outro tweens, whose onFinished must call OutroComplete; that call, or a null or empty outro
 * list, fires the close callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DalraLor
{
    public class PopupInstance : MonoBehaviour
    {
        /// <summary>
        /// Supplied by Init. OutroComplete invokes it without a null check, so Init must run first.
        /// </summary>
        private Action m_CloseCallback = null;
        /// <summary>
        /// Stays null when no localisation asset loads, which leaves each label's prefab text in
        /// place.
        /// </summary>
        private Dictionary<string, string> m_Localisation = null;

        private PromoData m_Data = null;
        
        /// <summary>
        /// Tweens played by PlayOutro. At least one must list OutroComplete on this component in
        /// onFinished; see CheckOutroAnimsValid.
        /// </summary>
        [SerializeField]
        private UITweener[] m_OutroTweens;

        public void Init(PromoData lData, string lLanguage, Action lCloseCallback)
        {
            m_CloseCallback = lCloseCallback;

            m_Data = lData;
            
            // Each active child tween restarts from its beginning, and the outro ones are disabled
            // so only the intro tweens play when the popup appears.
            UITweener[] lTweens = transform.gameObject.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < lTweens.Length; i++)
            {
                lTweens[i].ResetToBeginning();
                if (_IsOutroTween(lTweens[i]))
                {
                    lTweens[i].enabled = false;
                }
            }

            StartCoroutine(_Localise(lLanguage));
        }
        
        private IEnumerator _Localise(string lLanguage)
        {
            // The language code is the asset name: "en" loads the TextAsset named en from the
            // promo's bundle.
            AssetBundles.AssetBundleLoadAssetOperation lRequest = AssetBundles.AssetBundleManager.LoadAssetAsync(m_Data.Bundle, lLanguage, typeof(TextAsset));

            if (lRequest == null)
            {
                Debug.LogError("Failed AssetBundleLoadAssetOperation on " + lLanguage + " from the AssetBundle " + m_Data.Bundle + ".");
                yield break;
            }

            yield return StartCoroutine(lRequest);

            TextAsset lLocAsset = lRequest.GetAsset<TextAsset>();

            if (lLocAsset != null)
            {
                m_Localisation = new Dictionary<string, string>();
                
                Dictionary<string, object> lParsed = EvneDor.MiniJSON.Json.Deserialize(lLocAsset.text) as Dictionary<string, object>;
                
                Dictionary<string, object>.Enumerator lTextEnumerator = lParsed.GetEnumerator();
                while (lTextEnumerator.MoveNext())
                {
                    // Values are stored through ToString, so non-string JSON values become their
                    // text form.
                    m_Localisation.Add(lTextEnumerator.Current.Key, lTextEnumerator.Current.Value.ToString());
                }
            }
            
            //-----------------------------------------------------------------
            // OK - now we localise...
            
            LabelMeta[] lFontMarkers = GetComponentsInChildren<LabelMeta>(true);
            
            // Inactive labels are included, and a label keeps its text when its LocalisationID has
            // no entry.
            for (int i = 0; i < lFontMarkers.Length; i++)
            {
                if (m_Localisation != null && m_Localisation.ContainsKey(lFontMarkers[i].LocalisationID))
                {
                    lFontMarkers[i].SetLabel(m_Localisation[lFontMarkers[i].LocalisationID]);
                }
            }
        }
        
        public void PlayOutro()
        {
            if (m_OutroTweens != null && m_OutroTweens.Length > 0)
            {
                for (int i = 0; i < m_OutroTweens.Length; i++)
                {
                    // Rewinding first makes each tween play from its start even if it has run
                    // before.
                    m_OutroTweens[i].ResetToBeginning();
                    m_OutroTweens[i].PlayForward();
                }
            }
            else
            {
                OutroComplete();
            }
        }
        
        public void OutroComplete()
        {
            m_CloseCallback();
        }
        
        /// <summary>
        /// Matches by reference against the serialized outro list.
        /// </summary>
        private bool _IsOutroTween(UITweener lTween)
        {
            if (lTween != null)
            {
                for (int i = 0; i < m_OutroTweens.Length; i++)
                {
                    if (lTween == m_OutroTweens[i])
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Requires a PopupInstance component, a valid outro setup and at least one UIButton,
        /// counting inactive ones.
        /// </summary>
        public bool ValidatePrefab()
        {
            PopupInstance lInstance = GetComponent<PopupInstance>();
            if (lInstance == null)
                return false;
            
            if (!lInstance.CheckOutroAnimsValid())
                return false;
            
            UIButton[] lButtons = lInstance.GetComponentsInChildren<UIButton>(true);
            if(lButtons.Length == 0)
                return false;
            
            return true;
        }
        
        /// <summary>
        /// A null outro list passes. Otherwise this returns true as soon as a tween's onFinished
        /// entry targets this component's OutroComplete, and false when none does, including for an
        /// empty list.
        /// </summary>
        public bool CheckOutroAnimsValid()
        {
            if (m_OutroTweens == null)
                return true;
            
            for (int i = 0; i < m_OutroTweens.Length; i++)
            {
                for (int j = 0; j < m_OutroTweens[i].onFinished.Count; j++)
                {
                    if (m_OutroTweens[i].onFinished[j].target == this && m_OutroTweens[i].onFinished[j].methodName.Equals("OutroComplete"))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
    }
}
