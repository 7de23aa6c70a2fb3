/*
 * Holds an array of particle systems set on a progress bar object.
 */
using DG.Tweening;
using UnityEngine;

namespace View.M3.ProgressBar
{
    public class ProgressBarController : MonoBehaviour{
        public ParticleSystem[] ps;
    }
}
