/*
 * Runs an endless taxi job. Routes loop around, so finishing the last one starts again from the
 * first. Each delivery adds gold and shows a localized notification. A dead passenger or a
 * delivery both start a wait of delayNextCar seconds before a new passenger spawns. A minimap mark
 * follows the passenger until pickup. Every 0.3 s the waiting passenger is hidden when more than
 * 50 m from the main camera and shown again within that range. Car enter and exit events from
 * TrafficEventMaster supply the car and switch the stage, which Update polls.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;


public class TaxiPermanently : MonoBehaviour{
	
	//Класс для удобной настройки карты по инспектору..
	[System.Serializable]
	public class DataPositions{
		
		public GameObject startPosition;
		public GameObject endPosition;		
		
	}
	
	/// <summary>
	/// An optional sprite that replaces the minimap mark's image when the mark arrives.
	/// </summary>
	[SerializeField]private Sprite taxiSprite;
	
	/// <summary>
	/// This stays null until MiniMapMarksController hands a mark to SetMinimapMark.
	/// </summary>
	private MiniMapMark taxiMiniMapMark;
	
	/// <summary>
	/// While this is null, Update does not touch the mark.
	/// </summary>
	private Transform targetForMinimap;
	
	public DataPositions[] positions;
		
	/// <summary>
	/// When true, Update does nothing except count toward delayNextCar and then spawn the next
	/// passenger.
	/// </summary>
	private bool isWaitNextCar;
	
	private float lastTimeWaitNextCar;

	/// <summary>
	/// NONE follows each spawn, GO_TO_PASSENGER follows entering a car, and TAKE_PASSENGER lasts
	/// from pickup to drop-off.
	/// </summary>
	public enum STAGE_QUEST{
		
		NONE,
		GO_TO_PASSENGER,
		TAKE_PASSENGER
		
	};
	
	STAGE_QUEST stageQuest;

	private CharLife passenger_charLige;
	
	private CarLife passenger_Car;
	
	private Transform tr_playerCar;
	
	private Transform tr_passenger;
	
	private AICharacter botAIChar;
	
	
	/// <summary>
	/// Это деньги, которые будут начислены после выполнения задания.
	/// </summary>
	public int money = 100;
	
	
	/// <summary>
	///Это время задержки, через которое будет распологатся машина,
	/// с которой будет отвезен пассажир. 
	/// </summary>
	public float delayNextCar = 5f;
	
	
	/// <summary>
	/// Дистанция в ммериании метров, при котором засчитывается,
	/// что маршрут проделан.
	/// </summary>
	[SerializeField]float distanceToCar = 5;
	
	
	/// <summary>
	/// Это id локализации, что-бы получить текст о начислении денег.
	/// </summary>
	public string idMessageComplite = "GoldEarned";
	
	private UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter _thirdPersonCharacter;
	private AICharacter _aiCharacter;
	
	private Transform _mainCamera;
	
	/// <summary>
	/// Accumulates frame time so the camera-distance check runs once per 0.3 s rather than every
	/// frame.
	/// </summary>
	private float _lastTimeFindDisatanceToPassanger;
	
	//ДАННЫЕ ОБ АКТИВИРОВАННОМ МАРШРУТЕ..
	private int indexPosition = -1;

	/// <summary>
	/// Stores the car the player is in. Exiting clears it, so a passenger spawned while the player
	/// is on foot starts with no car.
	/// </summary>
	private Transform _targetCar;
	
	private void OnEnable(){
		
		TrafficEventMaster.Instance.OnGetInTheCar += OnGetInTheCar;
		TrafficEventMaster.Instance.OnGetOutTheCar += OnGetOutTheCar;

		// Spawns the first passenger as soon as the component is enabled.
		ActiveSubQuest();
		
	}
	
	private void OnDisable(){
		
		// The unsubscribe is skipped when no TrafficEventMaster instance exists.
		if(TrafficEventMaster.Instance){
			
			TrafficEventMaster.Instance.OnGetInTheCar -= OnGetInTheCar;
			TrafficEventMaster.Instance.OnGetOutTheCar -= OnGetOutTheCar;
			
		}
		
	}
	
	/// <summary>
	/// Callback for MiniMapMarksController.RequestMark. It stores the mark, applies taxiSprite if
	/// set, points the mark at the current target and colors it white.
	/// </summary>
	private void SetMinimapMark(MiniMapMark m) {
		taxiMiniMapMark = m;
		
		if (taxiSprite != null) {
			taxiMiniMapMark.GetComponent<UnityEngine.UI.Image>().sprite = taxiSprite;
		}
			
		taxiMiniMapMark.Target = targetForMinimap;
		taxiMiniMapMark.SetColor(Color.white);
	}	
	
	private void Update(){
		
		if (targetForMinimap != null) {
			
			if (taxiMiniMapMark == null) {
				// A mark is requested again every frame until the callback has stored one.
				MiniMapMarksController.RequestMark(SetMinimapMark);
			} else {
				taxiMiniMapMark.Target = targetForMinimap;
				taxiMiniMapMark.SetColor(Color.white);
			}
			
		}
		
		if(isWaitNextCar){
			
			// Default example: with delayNextCar = 5 s, about 300 frames at 60 fps pass before
			// ActiveSubQuest runs. The return below skips all passenger logic during this time.
			lastTimeWaitNextCar+=Time.deltaTime;
			if(lastTimeWaitNextCar >=delayNextCar){
				
				lastTimeWaitNextCar = 0;
				isWaitNextCar = false;
				
				ActiveSubQuest();
				
			}
			
			return;
			
		}
		
		if(passenger_charLige.CurrentHealth <= 0){
			
			// After a death the index is set to 0, and the next ActiveSubQuest increments it to 1.
			// So with two or more routes, route 1 follows, and with a single route it wraps back
			// to 0.
			indexPosition = 0;
			
			isWaitNextCar = true;
			
			return;
			
		}
		
		if(stageQuest == STAGE_QUEST.NONE){
			
			targetForMinimap = tr_passenger;
			
			// The minimap follows the passenger, who follows the start marker's transform.
			botAIChar.Follow(positions[indexPosition].startPosition.transform);
			
			if(!positions[indexPosition].startPosition.activeSelf)
				positions[indexPosition].startPosition.SetActive(true);
			
			if(positions[indexPosition].endPosition.activeSelf)
				positions[indexPosition].endPosition.SetActive(false);
			
			if(tr_playerCar && PassangerGoToCar(tr_passenger, tr_playerCar)){
				stageQuest = STAGE_QUEST.TAKE_PASSENGER;
			}
			
		}
		
		if(stageQuest == TaxiPermanently.STAGE_QUEST.GO_TO_PASSENGER){
			
			targetForMinimap = tr_passenger;
			
			// Here the passenger's follow target is its own transform.
			botAIChar.Follow(botAIChar.transform);
			
			if(!positions[indexPosition].startPosition.activeSelf)
				positions[indexPosition].startPosition.SetActive(true);
			
			if(positions[indexPosition].endPosition.activeSelf)
				positions[indexPosition].endPosition.SetActive(false);
			
			// Boarding can move the stage to TAKE_PASSENGER, and the branch below then runs in the
			// same frame.
			if(tr_playerCar && PassangerGoToCar(tr_passenger, tr_playerCar)){
				stageQuest = STAGE_QUEST.TAKE_PASSENGER;
			}
			
		}
		
		if(stageQuest == STAGE_QUEST.TAKE_PASSENGER){
			
			if(positions[indexPosition].startPosition.activeSelf)
				positions[indexPosition].startPosition.SetActive(false);
			
			// The first time this stage runs, the end marker is shown and the minimap target is
			// cleared.
			if(!positions[indexPosition].endPosition.activeSelf) {
				positions[indexPosition].endPosition.SetActive(true);
				targetForMinimap = null;
			}
			
			// If the car is destroyed, the stage drops back to NONE with no reward. The hidden
			// passenger stays where they boarded until the camera check below shows them again.
			if(passenger_Car.CurrentHealth <= 0){
				
				stageQuest = STAGE_QUEST.NONE;
				
				return;
				
			}
			
			// With the default distanceToCar of 5, the drop-off counts as reached when the car is
			// within 5 m of the end marker.
			if(Vector3.Distance(positions[indexPosition].endPosition.transform.position, tr_playerCar.position) <= distanceToCar){
				
				Destroy(tr_passenger.gameObject.GetComponent<TargetArrowNPC>());
				tr_passenger.gameObject.AddComponent<IsCameraFarAwayThenDestroyNPC>();
				
				GetOutPassenger();
				
				IndicateObjOnMap _indicateObjOnMap = tr_passenger.GetComponent<IndicateObjOnMap>();
				
				if(_indicateObjOnMap){
					_indicateObjOnMap.enabled = false;
					DestroyImmediate(_indicateObjOnMap);
				}
							
				positions[indexPosition].endPosition.SetActive(false);
				
				// Gold is always added. The notification, made of the localized text plus the
				// amount and shown for 3 s, appears only if an AchievementsUI instance exists.
				AchievementsManager.AddGold(money);
				
				if(AchievementsUI.Instance){
					UINotification.ShowNotification(null, XLocalization.Get(idMessageComplite) + " " + money.ToString(), 3f, false, AchievementsUI.Instance.ShowProfileWindow, UINotificationParameters.TopSmall);
				}
				
				// The stage stays TAKE_PASSENGER, but the early return while waiting prevents a
				// second delivery until ActiveSubQuest resets it.
				isWaitNextCar = true;
							
			}
			
		}
		
		// This check runs only before pickup. The main camera transform is cached the first time
		// it is needed.
		if(stageQuest == STAGE_QUEST.NONE || stageQuest == STAGE_QUEST.GO_TO_PASSENGER){
			
			_lastTimeFindDisatanceToPassanger+=Time.deltaTime;
			
			if(_lastTimeFindDisatanceToPassanger >= 0.3f){
				
				_lastTimeFindDisatanceToPassanger = 0;
				
				if(tr_passenger){
				
					if(!_mainCamera){
						_mainCamera = Camera.main.transform;	
					}
					
					if(tr_passenger.gameObject.activeSelf){
						
						// 2500 is 50², so comparing squared distances means a 50 m threshold
						// without taking a square root.
						if((_mainCamera.position - tr_passenger.position).sqrMagnitude > 2500f){
							tr_passenger.gameObject.SetActive(false);
						}
						
					}else{
						
						if((_mainCamera.position - tr_passenger.position).sqrMagnitude <= 2500f){
							tr_passenger.gameObject.SetActive(true);
						}
						
					}
					
				}
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Uses the fields rather than the parameters. Between 1.5 and 6 m the passenger walks toward
	/// the car. At 1.5 m or less they are hidden and the method returns true. In every other case
	/// it returns false.
	/// </summary>
	private bool PassangerGoToCar(Transform passanger, Transform car){
		
		float currentDistance = Vector3.Distance(tr_passenger.position, tr_playerCar.position);
		
		if(currentDistance > 1.5f && currentDistance <= 6f){

			// These are cached lazily, and ActiveSubQuest clears them for each new passenger.
			if(_thirdPersonCharacter == null){
				_thirdPersonCharacter = tr_passenger.GetComponent<GTAThirdPersonCharacter>();
			}
			
			if(_aiCharacter == null){
				_aiCharacter = tr_passenger.GetComponent<AICharacter>();
			}
			
			if(!_aiCharacter.enabled){
				_aiCharacter.enabled = true;
			}
			
			_thirdPersonCharacter.Move((tr_playerCar.position - tr_passenger.position).normalized, false, false);
		
		}else if(currentDistance <= 1.5f){
			
			tr_passenger.gameObject.SetActive(false);
			
			tr_passenger.GetComponent<AICharacter>().enabled = true;
			
			return true;
			
		}
		
		return false;
	}
	
	//Активация следующиего маршрута..
	private bool NextDataPositions(){
		
		// Advances to the next route and hides all markers. Past the last route it wraps the index
		// to 0 and returns false.
		indexPosition ++;
		
		foreach(DataPositions position in positions){
			
			position.startPosition.SetActive(false);
			position.endPosition.SetActive(false);
			
		}
		
		if(indexPosition >= positions.Length){
			
			indexPosition = 0;
			
			return false;
		}
		
		return true;
		
	}
	
	private void ActiveSubQuest(){
		
		stageQuest = STAGE_QUEST.NONE;
		
		if(!NextDataPositions()){
			indexPosition = 0;
		}
		
		GameObject npc_human = SpawnHuman(positions[indexPosition].startPosition.transform.position);
		passenger_charLige = npc_human.GetComponent<CharLife>();
		tr_passenger = npc_human.transform;
		botAIChar = npc_human.GetComponent<AICharacter>();
		_thirdPersonCharacter = null;
		_aiCharacter = null;
		
		// A car is carried over only if the player is currently in one, because exiting clears
		// _targetCar.
		tr_playerCar = _targetCar;
		
		if(tr_playerCar){
			
			passenger_Car = tr_playerCar.GetComponent<CarLife>();
			
		}
		
		//Подключем скрипт, который показывает стрелочку над NPC
		npc_human.AddComponent<TargetArrowNPC>().type = JoinArrow.ColorArrow.GREEN;
		
		//Устанавливает возможность хотьбы, при приближении к машине..
		npc_human.GetComponent<GTAThirdPersonCharacter>().SetIsStandable(true);
			
		npc_human.GetComponent<AICharacter>().enabled = true;
		
	}
	
	private void GetOutPassenger(){
		
		Vector3 pos_player_car 	= tr_playerCar.position;
		
		// Random.Range(0, 100) returns 0–99, so the passenger lands on the car's right with a 49%
		// chance and on the left with 51%.
		float sign = Random.Range(0, 100) > 50 ? 1 : -1;
		
		// The passenger is placed 1.5 m to one side of the car and shown again.
		tr_passenger.transform.position = new Ray(pos_player_car, tr_playerCar.right).GetPoint(1.5f*sign);
		
		tr_passenger.gameObject.SetActive(true);
		
	}
	
	/// <summary>
	/// Only a Player-tagged character counts. The car is recorded and the stage moves to
	/// GO_TO_PASSENGER.
	/// </summary>
	private void OnGetInTheCar(CharLife charLife, CarLife carLife){
		bool isPlayerCarAction = charLife.gameObject.tag == "Player" ? true : false;
		
		if(isPlayerCarAction){
			
			_targetCar = carLife.transform;
			
			passenger_Car = carLife;
			tr_playerCar = carLife.transform;
			
			stageQuest = TaxiPermanently.STAGE_QUEST.GO_TO_PASSENGER;
			
		}
		
	}
	
	private void OnGetOutTheCar(CharLife charLife, CarLife carLife){
		
		bool isPlayerCarAction = charLife.gameObject.tag == "Player" ? true : false;
		
		if(isPlayerCarAction){
			
			// Leaving the car forgets it, drops a carried passenger beside it and returns the
			// quest to the pickup stage.
			_targetCar = null;
			
			if(stageQuest == STAGE_QUEST.TAKE_PASSENGER){
				GetOutPassenger();
				stageQuest = STAGE_QUEST.GO_TO_PASSENGER;
			}
			
			passenger_Car = null;
			tr_playerCar = null;
			
		}
		
	}
	
	//Спавн NPC для пассажира..
	private GameObject SpawnHuman(Vector3 position){
		
		// Instantiates a random footPassangers prefab and moves it to the route's start marker.
		GameObject instantiate_human_prefab = NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers).gameObject;

		GameObject human = GameObject.Instantiate(instantiate_human_prefab);
		human.transform.position = position;
		
		return human;
		
	}
	
	
}
