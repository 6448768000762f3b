using UnityEngine;

[RequireComponent( typeof( AudioEmitter ) )]
public class BasicEffect : EndGamesSwarmItemBase
{
	private static int s_AnimClipSeed = 0;

	public enum TweenBehavior
	{
		TweenEffect,		// The effect will be tweened along with the effect
		TweenSourceObject	// The source object that GetEffect was called with will be tweened
	}

	public bool m_Attach;
	public bool m_LoopParticles;
	public AnimationClip m_AnimationToPlayOnObject;
	public BasicEffect m_ChainEffect;
	public Transform m_TweenTransform;
	public TweenBehavior m_TweenBehavior;
	
	protected ParticleEmitter[] m_ParticleEmitters;
	protected ParticleAnimator[] m_ParticleAnimators;
	protected ParticleRenderer[] m_ParticleRenderers;
	protected AudioEmitter[] m_AudioEmitters;
	protected iTweenEvent[] m_TweenEvents;

	protected GameObject m_SourceGameObject;
	protected Transform m_SourceGameObjectTransform;
	
	private Transform m_Transform;
	private string m_AnimationClipTag;
	private bool m_SourceGameObjectExists;
	private Animation m_AnimationComponent;
	private BasicEffect m_ChainEffectInstance;
	private float m_TimeSincePlay;
	private bool m_HasPlayed;
	private string m_AnimationDefault = "idle";

	//
	// Public methods
	//

	#region public region
	
	public override void Awake()
	{
		base.Awake();
		
		m_Transform = gameObject.transform;
		
		m_ParticleEmitters = GetComponentsInChildren<ParticleEmitter>();
		
		// Particle animators should NOT self destruct, which is why we're overriding their setting here
		m_ParticleAnimators = GetComponentsInChildren<ParticleAnimator>();
		foreach( ParticleAnimator ParticleAnimatorForSetting in m_ParticleAnimators )
		{
			ParticleAnimatorForSetting.autodestruct = false;
		}

		m_ParticleRenderers = GetComponentsInChildren<ParticleRenderer>();

		// We manage when the audio is played
		m_AudioEmitters = GetComponentsInChildren<AudioEmitter>();
		foreach( AudioEmitter AudioEmitterForSetting in m_AudioEmitters )
		{
			AudioEmitterForSetting.m_PlayAtStart = false;
		}

		m_TweenEvents = GetComponentsInChildren<iTweenEvent>();
		foreach( iTweenEvent TweenEventForSetting in m_TweenEvents )
		{
			TweenEventForSetting.playAutomatically = false;
		}
		
		GenerateClipTag();
		StopParticles( false );
	}
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start();
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	// Gets and plays an effect GameObject from the object pool
	public static BasicEffect GetEffect( BasicEffect Prefab, Vector3 Position, Quaternion Rotation )
	{
		BasicEffect BasicEffectReturnValue = null;
		if( null == BasicEffectReturnValue )
		{
			GameObject GameObjectFromPool = Utilities.InstantiatePrefab( Prefab.gameObject, Position, Rotation );
			if( null != GameObjectFromPool )
			{
				BasicEffectReturnValue = GameObjectFromPool.GetComponent< BasicEffect >();
			}
		}

		return BasicEffectReturnValue;
	}

	// Sets up an effect, ready to be played (or not, if the owner needs one with specific timing)
	public static BasicEffect SetUpEffect( GameObject SourceGameObject, BasicEffect Effect )
	{
		BasicEffect BasicEffectReturnValue = null;
		if( null != Effect &&
			null != SourceGameObject )
		{
			// We need to check if this effect is going to play within the scope of the main
			// camera or not, because if it's not, we can save performance by just destroying
			// it
			if( !Effect.m_LoopParticles &&
				null != Camera.main )
			{
				Vector3 DirectionToMainCamera = SourceGameObject.transform.position - Camera.main.transform.position;
				DirectionToMainCamera.z = 0.0f;
				
				bool ShouldDestroyForCullingLayers = true;
				
				// Loop through ALL cameras, to check for ones that cull our layer
				Camera[] AllCameras = Camera.allCameras;
				foreach( Camera Camera in AllCameras )
				{
					if( Utilities.IsGameObjectInLayers( Effect.gameObject, Camera.cullingMask ) )
					{
						if( Camera.orthographic ||
							DirectionToMainCamera.sqrMagnitude <= Constants.s_CullDistance )
						{
							ShouldDestroyForCullingLayers = false;
							break;
						}
					}
				}
				
				if( ShouldDestroyForCullingLayers )
				{
					return null;
				}
			}

			BasicEffectReturnValue = GetEffect( Effect, SourceGameObject.transform.position, SourceGameObject.transform.rotation );
			if( null == BasicEffectReturnValue )
			{
				Debug.LogError( "Could not get effect " + Effect.name + " for SourceGameObject " + SourceGameObject.name );
			}
		}

		return BasicEffectReturnValue;
	}

	// Sets up and plays an effect over a particular GameObject (so create a blood
	// splatter on a sheep)
	public static BasicEffect PlayEffect( GameObject SourceGameObject, BasicEffect Effect )
	{
		BasicEffect BasicEffectReturnValue = SetUpEffect( SourceGameObject, Effect );

		if( null != ( BasicEffectReturnValue ) )
		{
			BasicEffectReturnValue.Play( SourceGameObject );
		}
		else if( null != Effect &&
				 null == BasicEffectReturnValue )
		{
			Debug.LogError( "Failed to set up BasicEffect " + Effect.name );
		}
		

		return BasicEffectReturnValue;
	}

	// Play this effect over a particular GameObject (kooky as this might sound)
	public bool Play( GameObject SourceGameObject )
	{
		bool PlayReturnValue;
		m_HasPlayed = true;
		
		if( Network.isServer )
		{
			PlayReturnValue = true;
		}
		else
		{
			if( null == SourceGameObject )
			{
				PlayReturnValue = false;
				Debug.LogError( "Cannot play BasicEffect without source GameObject!" );
			}
			else
			{
				PlayReturnValue = true;
				
				// If the effect was playing when this was called, we probably need to stop
				// playing the next line
				if( GetIsPlaying() )
				{
					Stop();
				}

				// Another source has its own animation component
				if( SourceGameObject != m_SourceGameObject )
				{
					m_AnimationComponent = null;
				}

				m_SourceGameObject = SourceGameObject;
				m_SourceGameObjectTransform = SourceGameObject.transform;
				m_SourceGameObjectExists = true;
				
				if( m_Attach )
				{
					transform.localPosition = Vector3.zero;
					
					UpdateRegardingGameObjects();
				}
				
				PlayAudio();
				PlayVisual();
				PlayTweens();
				PlayAnimation( SourceGameObject );

				if( null != m_ChainEffect )
				{
					GameObject ChainEffectGameObject = Utilities.InstantiatePrefab( m_ChainEffect.gameObject, transform.position, transform.rotation );
					if( null != ChainEffectGameObject )
					{
						m_ChainEffectInstance = ChainEffectGameObject.GetComponent< BasicEffect >();
						m_ChainEffectInstance.Play( SourceGameObject );
					}
				}

				m_TimeSincePlay = 0.0f;
			}
		}
		
		return PlayReturnValue;
	}

	public static void StopEffect( ref BasicEffect EffectInstance )
	{
		if( null != EffectInstance )
		{
			EffectInstance.Stop( true );
			EffectInstance = null;
		}
	}
	
	// Stop this effect from playing (kooky as this sounds)
	public void Stop( bool OnlyLoops )
	{
		StopAudio( OnlyLoops );
		StopVisual( OnlyLoops );
		StopTweens( OnlyLoops );
		StopAnimation( OnlyLoops );
		
		if( null != m_ChainEffectInstance )
		{
			m_ChainEffectInstance.Stop( OnlyLoops );
		}
	}

	public void Stop()
	{
		Stop( false );
	}
	
	// Update is called once per frame
	public void Update()
	{
		UpdateAudio();
		UpdateVisual();
		UpdateAnimation();
		UpdateRegardingGameObjects();

		// An effect that was only set up waits for its owner to play it
		if( m_HasPlayed && !Utilities.AreFloatsEqual( 0.0f, m_TimeSincePlay ) )
		{
			DestroyIfDone();
		}

		m_TimeSincePlay += Time.deltaTime;
	}

	public virtual bool GetIsPlaying()
	{
		// First check if any particle emitters are playing
		foreach( ParticleEmitter ParticleEmitter in m_ParticleEmitters )
		{
			if( null == ParticleEmitter )
			{
				continue;
			}

			if( 0 != ParticleEmitter.particleCount ||
				ParticleEmitter.emit )
			{
				return true;
			}
		}

		// Then see if an attached animation is playing
		if( null != m_AnimationComponent &&
			m_AnimationComponent.IsPlaying( m_AnimationClipTag ) )
		{
			return true;
		}

		// Check the chained effect instance
		if( null != m_ChainEffectInstance &&
			m_ChainEffectInstance.GetIsPlaying() )
		{
			return true;
		}

		// Check if any tweens are playing
		if( GetIsTweenPlaying() )
		{
			return true;
		}

		// Then the audio
		foreach( AudioEmitter AudioEmitter in m_AudioEmitters )
		{
			if( AudioEmitter.GetIsPlaying() )
			{
				return true;
			}
		}

		return false;
	}
	
	public override void OnSwarmItemActivated()
	{
		base.OnSwarmItemActivated();
		
		foreach( iTweenEvent TweenEvent in m_TweenEvents )
		{
			TweenEvent.SetTargetGameObject( null );
		}

		m_SourceGameObject = null;
		m_SourceGameObjectTransform = null;
		m_SourceGameObjectExists = false;
		m_ChainEffectInstance = null;
		m_TimeSincePlay = 0.0f;
		m_HasPlayed = false;
	}
	
	public override void OnSwarmItemPostActivated()
	{
		base.OnSwarmItemPostActivated();
	}
	
	public override void OnSwarmItemDeactivated()
	{
		base.OnSwarmItemDeactivated();
	}
	
	protected override void RegisterMessageHandlers( bool DoRegister )
	{
		base.RegisterMessageHandlers( DoRegister );
	}

	#endregion
	
	//
	// Protected methods
	//

	#region protected region
	
	protected virtual void PlayAudio()
	{
		// Play all audio here
		foreach( AudioEmitter AudioEmitterForPlaying in m_AudioEmitters )
		{
			AudioEmitterForPlaying.Play();
		}
	}
	
	protected virtual void PlayVisual()
	{
		// You can call parent class even when overriding this function, to get particles
		// playing
		StartParticles();
	}

	protected virtual void PlayTweens()
	{
		foreach( iTweenEvent TweenEvent in m_TweenEvents )
		{
			if( TweenBehavior.TweenSourceObject == m_TweenBehavior )
			{
				TweenEvent.SetTargetGameObject( m_SourceGameObject );
			}
			else
			{
				TweenEvent.SetTargetGameObject( gameObject );
			}
			
			TweenEvent.Play();
		}
	}
	
	protected virtual void PlayAnimation( GameObject SourceGameObject )
	{
		if( null != ( m_AnimationToPlayOnObject ) )
		{
			if( null == ( m_AnimationComponent ) )
			{
				m_AnimationComponent = SourceGameObject.GetComponentInChildren< Animation >();
				if( null == ( m_AnimationComponent ) )
				{
					m_AnimationComponent = SourceGameObject.AddComponent< Animation >();
				}
			}
			
			GenerateClipTag();
			m_AnimationComponent.AddClip( m_AnimationToPlayOnObject, m_AnimationClipTag );
			m_AnimationComponent.CrossFade( m_AnimationClipTag );
		}
	}

	protected virtual void UpdateAudio()
	{
	}
	
	protected virtual void UpdateVisual()
	{
	}
	
	protected virtual void UpdateAnimation()
	{
	}

	protected virtual void StopAudio( bool OnlyLoops )
	{
		foreach( AudioEmitter AudioEmitterForStopping in m_AudioEmitters )
		{
			AudioEmitterForStopping.Stop( OnlyLoops );
		}
	}

	protected virtual void StopTweens( bool OnlyLoops )
	{
		foreach( iTweenEvent TweenEvent in m_TweenEvents )
		{
			bool DoesTweenEventLoop = false;

			// First determine whether the tween event loops first, and then
			// stop that tween event if we're not just stopping loops
			if( OnlyLoops )
			{
				DoesTweenEventLoop = TweenEvent.GetIsLooping();
			}

			if( !OnlyLoops ||
				DoesTweenEventLoop )
			{
				TweenEvent.Stop();
			}
		}
	}

	protected virtual void StopVisual( bool OnlyLoops )
	{
		StopParticles( OnlyLoops );
	}

	protected virtual void StopAnimation( bool OnlyLoops )
	{
		if( null != m_AnimationComponent )
		{
			AnimationClip ClipForAnimation = m_AnimationComponent.GetClip( m_AnimationClipTag );
			if( null != ClipForAnimation )
			{
				if( !OnlyLoops ||
					WrapMode.Once != m_AnimationComponent[ ClipForAnimation.name ].wrapMode )
				{
					int AnimationPlayingCount = GetAnimationPlayingCount( 0 );
					bool IsClipForAnimationPlaying = m_AnimationComponent.IsPlaying( ClipForAnimation.name );
					
					// How about just blending to the default state?
					if(	( IsClipForAnimationPlaying &&
						  1 == AnimationPlayingCount ) ||
						0 == AnimationPlayingCount )
					{
						m_AnimationComponent.CrossFade( m_AnimationDefault );
					}
					else if( IsClipForAnimationPlaying )
					{
						m_AnimationComponent.Stop( ClipForAnimation.name );
					}
				}
			}
		}
	}

	protected int GetAnimationPlayingCount( int Layer )
	{
		int NumPlayingAnimations = 0;
		
		foreach( AnimationState AnimClip in m_AnimationComponent )
		{
			if( AnimClip.enabled &&
				AnimClip.layer == Layer )
			{
				NumPlayingAnimations++;
			}
		}
		
		return NumPlayingAnimations;
	}
		
	#endregion
	
	//
	// Private methods
	//

	#region private region
	
	private void GenerateClipTag()
	{
		m_AnimationClipTag = "BEAnim" + s_AnimClipSeed.ToString();
		s_AnimClipSeed++;
	}

	private void StartParticles()
	{
		foreach( ParticleEmitter ParticleEmitter in m_ParticleEmitters )
		{
			if( null == ParticleEmitter )
			{
				continue;
			}

			if( m_LoopParticles )
			{
				ParticleEmitter.emit = true;
			}
			else
			{
				ParticleEmitter.Emit();
			}
		}
	}

	private void StopParticles( bool OnlyLoops )
	{
		if( !OnlyLoops ||
			m_LoopParticles )
		{
			foreach( ParticleEmitter ParticleEmitter in m_ParticleEmitters )
			{
				if( null != ParticleEmitter )
				{
					ParticleEmitter.emit = false;
				}
			}
		}
	}

	private bool GetIsTweenPlaying()
	{
		foreach( iTweenEvent TweenEvent in m_TweenEvents )
		{
			if( TweenEvent.GetIsPlaying() )
			{
				return true;
			}
		}
		
		return false;
	}

	private void UpdateRegardingGameObjects()
	{
		// No GameObject means we've stopped playing and we've lost reference to
		// our source
		if( null != m_SourceGameObject )
		{
			if( m_Attach )
			{
				m_Transform.position = m_SourceGameObjectTransform.position;
				m_Transform.rotation = m_SourceGameObjectTransform.rotation;
			}
		}
		else
		{
			if( m_SourceGameObjectExists )
			{
				Stop( true );
				m_SourceGameObjectExists = false;
			}
		}
	}

	private void DestroyIfDone()
	{
		// Only destroy if we're not playing
		if( !GetIsPlaying() )
		{
			// Clean up
			if( null != m_AnimationComponent )
			{
				AnimationClip AnimationClipRemove = m_AnimationComponent.GetClip( m_AnimationClipTag );
				if( null != AnimationClipRemove )
				{
					m_AnimationComponent.RemoveClip( AnimationClipRemove );
				}
				
				m_AnimationComponent = null;
			}
			
			Utilities.DestroyGameObject( GetEndGamesSwarmItem() );
		}
	}

	private void Destroy()
	{
		GameObject.Destroy( gameObject );
	}
	
	#endregion
}
