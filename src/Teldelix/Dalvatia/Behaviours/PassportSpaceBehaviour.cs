/*
 * Drives the visuals of a board space: a rent tag, a price tag, a passport with a shadow, and two
 * sets of three particle systems. Every timed step runs through one coroutine, WaitAndPLay, which
 * waits for a delay and then runs the step named by an AnimationState value. Some steps start the
 * next one in the same way, so one call can set off a chain of steps. Landing raises the tags and
 * passport, and StopAnimation plays those rises backwards. Setting PassportVisible to false plays
 * the bought sequence and then hides things; setting it to true plays a sound and reactivates the
 * passport and price tag at their rest pose.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Dalvatia.Managers;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.Behaviours
{
    /// <summary>
    /// Overrides the land-on, effect and stop hooks of SpaceBehaviour; each checks its own
    /// references for null before it touches them or schedules a step.
    /// </summary>
    public class PassportSpaceBehaviour : SpaceBehaviour
    {
        #region Private Variables

        [SerializeField] private GameObject _rentTag;
        [SerializeField] private TextMesh _rentTagText;
        [SerializeField] private Animation _rentTagAnimation;

        [SerializeField] private GameObject _priceTag;
        [SerializeField] private Animation _priceTagAnimation;

        [SerializeField] private GameObject _passport;
        [SerializeField] private Animation _passportAnimation;
        [SerializeField] private Animation _passportShadowAnimation;

        [SerializeField] private ParticleSystem _priceParticlesExplosion;
        [SerializeField] private ParticleSystem _priceParticlesRing;
        [SerializeField] private ParticleSystem _priceParticlesBigStar;

        [SerializeField] private ParticleSystem _stampParticlesExplosion;
        [SerializeField] private ParticleSystem _stampParticlesRing;
        [SerializeField] private ParticleSystem _stampParticlesBigStar;

        /// <summary>
        /// Starts true, so the price tag and passport rise on landing until a caller sets
        /// PassportVisible to false; StartLandOnAnimation and StopAnimation read it.
        /// </summary>
        private bool _passportVisible = true;

        #endregion Private Variables

        /// <summary>
        /// Each member is one case of the switch in WaitAndPLay and runs only after that
        /// coroutine's delay.
        /// </summary>
        private enum AnimationState
        {
            PriceTagLoop,
            StampLoop,
            ShowStmap,
            ShowRent,
            HideRentTag,
            HidePassport,
            HidePriceTag,
            PassportExit,
            FirePriceTagParticles,
            HidePriceTagParticles,
            FireStampParticles,
            HideStampParticles
        }

        #region Public Methods
        

        public string RentTagValue
        {
            // There is no null check, so this setter needs _rentTagText assigned even on spaces
            // where _rentTag is unused.
            set { _rentTagText.text = value; }
        }

        public GameObject PriceTag
        {
            get { return _priceTag; }
        }
        
        public GameObject Passport
		{
			get
            {
                return _passport;
            }
		}

        public bool PassportVisible
        {
		    get
            {
                return _passportVisible;
            }

		    set
            {
                // Every assignment replays the effect, even when the value does not change, so
                // setting false twice plays the bought sequence twice.
                _passportVisible = value;
                PerformEffectAnimation(_passportVisible);
            }
		}

		#endregion

		#region Monobehaviour Functions

		void Awake ()
        {
            if (_rentTag != null)
            {
                // Hidden at start so the rent tag only appears once ShowRent runs after a landing.
                _rentTag.SetActive(false);
            }
        }

        #endregion

        #region SpaceBehaviour Implementaion

        public override void StartLandOnAnimation()
        {
            // The base pass-through animation is started first, and the land-on pieces are layered
            // on top of it.
            PerformPassThroughAnimation();

            if (_rentTag != null && _rentTagAnimation != null)
            {
                StartCoroutine(WaitAndPLay(0.4f, AnimationState.ShowRent));
            }

            if (_priceTag != null && _passportVisible && _priceTagAnimation != null)
            {
                // The speed is reset to 1 because StopAnimation leaves it at -1; without this, a
                // later landing would play the rise backwards.
                _priceTagAnimation["anim_redTagRiseUp"].speed = 1;
                _priceTagAnimation.Play("anim_redTagRiseUp");
                // The hover loop is scheduled for the length of the rise-up clip, so it begins as
                // the rise ends.
                StartCoroutine(WaitAndPLay(_priceTagAnimation.GetClip("anim_redTagRiseUp").length, AnimationState.PriceTagLoop));
            }

            if (_passport != null && _passportVisible && _passportAnimation != null && _passportShadowAnimation != null)
            {
                // The shadow is shown right away, 0.2 s before the passport starts to rise.
                StartCoroutine(WaitAndPLay(0.2f, AnimationState.ShowStmap));
                _passportShadowAnimation.gameObject.SetActive(true);
            }
        }

        public override void PerformEffectAnimation(bool toggle)
        {
            // False runs the bought sequence; true restores the passport and price tag.
            if (toggle == false)
            {
                if (_priceTag != null && _priceTagAnimation != null)
                {
                    _priceTagAnimation.Play("anim_redTagBought");

                    //Start particles
                    if (_priceParticlesBigStar != null && _priceParticlesExplosion != null && _priceParticlesRing != null)
                    {                  
                        // Particles fire 2.4 s after the bought clip starts, and the tag is hidden
                        // after the big star's duration, so with a 1 s duration the tag is gone at
                        // 3.4 s.
                        StartCoroutine(WaitAndPLay(2.4f, AnimationState.FirePriceTagParticles));
                    }
                }

                if (_passport != null && _passportAnimation != null && _passportShadowAnimation != null)
                {
                    // PassportExit runs at 0.2 s and schedules stamp particles 1.4 s later, so
                    // they fire 1.6 s after this call, when the particle fields are all set.
                    StartCoroutine(WaitAndPLay(0.2f, AnimationState.PassportExit));
                }
            }
            else
            {
                GameController gameController = GameController.Instance;
                // The sound plays on every true call, even when neither the passport nor the price
                // tag is assigned.
                gameController.AudioManager.Play(GameDefines.Audio.GameplaySfx.Buy_StampDisappear, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1f);

                if (_passport != null && _passportAnimation != null && _passportShadowAnimation != null)
                {
                    _passport.SetActive(true);
                    // The animated object goes back to unit scale and zero local rotation and
                    // position, so the next rise-up starts from its rest pose.
                    _passportAnimation.gameObject.transform.localScale = new Vector3(1, 1, 1);
                    _passportAnimation.gameObject.transform.localEulerAngles = Vector3.zero;
                    _passportAnimation.gameObject.transform.localPosition = Vector3.zero;
                }

                if (_priceTag != null && _priceTagAnimation != null)
                {
                    _priceTag.SetActive(true);
                    _priceTagAnimation.gameObject.transform.localScale = new Vector3(1, 1, 1);
                    _priceTagAnimation.gameObject.transform.localEulerAngles = Vector3.zero;
                    _priceTagAnimation.gameObject.transform.localPosition = Vector3.zero;
                }
            }
        }

        public override void StopAnimation()
        {
            if (_rentTag != null && _rentTagAnimation != null)
            {
                // The rent tag stays active until the deactivate clip has run for its full length,
                // and then HideRentTag turns it off.
                _rentTagAnimation.Play("anim_rentTagDeativate");
                StartCoroutine(WaitAndPLay(_rentTagAnimation.GetClip("anim_rentTagDeativate").length, AnimationState.HideRentTag));
            }

            if (_priceTag != null && _passportVisible && _priceTagAnimation != null)
            {
                _priceTagAnimation["anim_redTagRiseUp"].speed = -1;
                // Reverse playback needs speed -1 and the time set to the clip's end, so the clip
                // runs from its last frame back to its first.
                _priceTagAnimation["anim_redTagRiseUp"].time = _priceTagAnimation["anim_redTagRiseUp"].length;
                _priceTagAnimation.Play("anim_redTagRiseUp");
            }

            if (_passport != null && _passportVisible && _passportAnimation != null && _passportShadowAnimation != null)
            {
                // The passport and shadow rises are reversed together, so the shadow stays in step
                // with the passport.
                _passportAnimation["anim_stampRiseUp"].speed = -1;
                _passportAnimation["anim_stampRiseUp"].time = _passportAnimation["anim_stampRiseUp"].length;
                _passportAnimation.Play("anim_stampRiseUp");

                _passportShadowAnimation["anim_stampRiseUpShadow"].speed = -1;
                _passportShadowAnimation["anim_stampRiseUpShadow"].time = _passportShadowAnimation["anim_stampRiseUpShadow"].length;
                _passportShadowAnimation.Play("anim_stampRiseUpShadow");
            }
        }

        /// <summary>
        /// Steps already scheduled here are not cancelled anywhere in this class, so a pending
        /// ShowRent or hover loop still runs if StopAnimation or PerformEffectAnimation is called
        /// first. The cases use fields without null checks and rely on the check made when the step
        /// was scheduled.
        /// </summary>
        private IEnumerator WaitAndPLay(float delay, AnimationState state)
        {
            yield return new WaitForSeconds(delay);

            switch (state)
            {
                case AnimationState.FirePriceTagParticles:
                    {
                        _priceParticlesBigStar.gameObject.SetActive(true);
                        _priceParticlesBigStar.enableEmission = true;
                        _priceParticlesBigStar.Play();

                        _priceParticlesRing.gameObject.SetActive(true);
                        _priceParticlesRing.enableEmission = true;
                        _priceParticlesRing.Play();
                       
                        _priceParticlesExplosion.gameObject.SetActive(true);
                        _priceParticlesExplosion.enableEmission = true;
                        _priceParticlesExplosion.Play();
                        // The hide is timed only by the big star's duration, so the ring and the
                        // explosion are turned off at that moment too.
                        StartCoroutine(WaitAndPLay(_priceParticlesBigStar.duration, AnimationState.HidePriceTagParticles));
                        break;
                    }
                case AnimationState.HidePriceTagParticles:
                    {
                        _priceParticlesBigStar.gameObject.SetActive(false);
                        _priceParticlesRing.gameObject.SetActive(false);
                        _priceParticlesExplosion.gameObject.SetActive(false);
                        // The price tag is hidden in the same step as its particles, which ends
                        // the bought sequence for the tag.
                        _priceTag.SetActive(false);
                        break;
                    }
                case AnimationState.PriceTagLoop:
                    {
                        _priceTagAnimation.Play("anim_redTagHover");
                        break;
                    }
                case AnimationState.StampLoop:
                    {
                        _passportAnimation.Play("anim_stampHover");
                        _passportShadowAnimation.Play("anim_stampHoverShadow");
                        break;
                    }
                case AnimationState.ShowRent:
                    {
                        _rentTag.SetActive(true);
                        _rentTagAnimation.Play("anim_rentTagActivate");
                        break;
                    }
                case AnimationState.ShowStmap:
                    {
                        _passportAnimation["anim_stampRiseUp"].speed = 1;
                        _passportAnimation.Play("anim_stampRiseUp");

                        _passportShadowAnimation["anim_stampRiseUpShadow"].speed = 1;
                        _passportShadowAnimation.Play("anim_stampRiseUpShadow");
                        // Hover loops for both the passport and the shadow are scheduled for the
                        // length of the passport's rise clip.
                        StartCoroutine(WaitAndPLay(_passportAnimation.GetClip("anim_stampRiseUp").length, AnimationState.StampLoop));
                        break;
                    }
                case AnimationState.HideRentTag:
                    {
                        _rentTag.SetActive(false);
                        break;
                    }
                case AnimationState.HidePassport:
                    {
                        _passport.SetActive(false);
                        _passportShadowAnimation.gameObject.SetActive(false);
                        break;
                    }
                case AnimationState.HidePriceTag:
                    {
                        _priceTag.SetActive(false);
                        break;
                    }
                case AnimationState.PassportExit:
                    {
                        _passportAnimation.Play("anim_stampBought");
                        _passportShadowAnimation.Play("anim_stampBoughtShadow");

                        //Start particles
                        if (_stampParticlesBigStar != null && _stampParticlesExplosion != null && _stampParticlesRing != null)
                        {
                            // Unlike the price tag, this step is only reached through
                            // PassportExit, and it requires all three stamp particle systems to be
                            // assigned.
                            StartCoroutine(WaitAndPLay(1.4f, AnimationState.FireStampParticles));
                        }
                        break;
                    }
                case AnimationState.FireStampParticles:
                    {
                        _stampParticlesBigStar.gameObject.SetActive(true);
                        _stampParticlesRing.gameObject.SetActive(true);
                        _stampParticlesExplosion.gameObject.SetActive(true);
                        StartCoroutine(WaitAndPLay(_stampParticlesBigStar.duration, AnimationState.HideStampParticles));
                        break;
                    }
                case AnimationState.HideStampParticles:
                    {
                        _stampParticlesBigStar.gameObject.SetActive(false);
                        _stampParticlesRing.gameObject.SetActive(false);
                        _stampParticlesExplosion.gameObject.SetActive(false);

                        // Only the passport is hidden here, and the shadow object keeps its
                        // current state.
                        _passport.SetActive(false);
                        break;
                    }
            }
        }

        #endregion

    }
}
