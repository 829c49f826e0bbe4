/*
 * Shared literal values: scene names, keys and type strings used to read server payloads, grid and
 * arena sizes, animation indices and stored preference tokens. Several groups are read by the data
 * classes: ItemData compares item types against the condition type strings, the condition classes
 * read payload entries under the condition value keys, and PlayerData treats the money type id
 * specially. Constants that can be changed at runtime are declared static rather than const or
 * readonly.
 */
namespace Scripts.Common
{
	using UnityEngine;

    /// <summary>
    /// Общие константы..
    /// </summary>
    public static class Constants
	{
		public static readonly Vector3 DRAGNDROP_FINGER_OFFSET = 
			new Vector3(0, 100, 0);

		public const string USER_ID_TOKEN = "USER_ID";
		public static string HANDLER_NAME_SERVER_ERROR = "serverError";

		// Scene names.
		public const string SCENE_PRELOADER = "preloader";
		public const string SCENE_LOBBY = "lobby";
		public const string SCENE_BATTLE = "battle";

		//USAGE: GameData/ActorProcess
		public const string ACTOR_PROCESS_KEY_ID = "id";
		public const string ACTOR_PROCESS_KEY_TYPE = "processType";
		public const string ACTOR_PROCESS_KEY_STARTED_AT = "startedAt";
		public const string ACTOR_PROCESS_KEY_FINISHED_AT = "finishedAt";
		public const string ACTOR_PROCESS_BUILDING_ID = "buildingId";
		public const string ACTOR_PROCESS_TYPE_BUILDING_UNDER_CONSTRUCTION = "UNDER_CONSTRUCTION";
		public const string ACTOR_PROCESS_TYPE_BUILDING_PERMANENT_MINING = "PERMANENT_MINING";
		public const string ACTOR_PROCESS_TYPE_UNIT_MAKING = "MAKING_UNIT";
		public const string ACTOR_PROCESS_TYPE_CANNON_UNIT_MAKING = "MAKING_UNIT_CANNON";
		public const string ACTOR_PROCESS_TYPE_UNIT_BASIC_LOGIC = "UNIT_BASIC_LOGIC";
		public const string ACTOR_PROCESS_TYPE_UNIT_FALCONER_LOGIC = "UNIT_FALCONER_LOGIC";
		public const string ACTOR_PROCESS_TYPE_UNIT_HOUNDMASTER_LOGIC = "UNIT_HOUNDMASTER_LOGIC";

		//USAGE: ArenaTick.TickActor.actionType
		//USAGE: GameData/UnitCondition
		public const string UNIT_ACTION_TYPE = "actionType";
		public const string UNIT_ACTION_TYPE_IDLE = "IDLE";
		public const string UNIT_ACTION_TYPE_MOVE = "MOVE";
		public const string UNIT_ACTION_TYPE_ATTACK = "ATTACK";

		//USAGE: GameData/BuildingCondition
		public const string BUILDING_TYPE_MAIN_BUILDING = "MAIN_BUILDING";
		public const string BUILDING_TYPE_CLOWN_CANNON = "CANNON_BUILDING";
		public const string BUILDING_TYPE_MINE = "MINE_BUILDING";
		public const string BUILDING_TYPE_BARRICADE = "BARRICADE_BUILDING";

		/// <summary>
		/// PlayerData.GetEntityCount returns the player's money for type id 14 instead of counting
		/// entity views.
		/// </summary>
		public const long ENTITY_TYPE_ID_RESOURCE_MONEY = 14;
		public const long ENTITY_TYPE_ID_UNIT_CLOWN = 12;

		//USAGE: Card Validation and Shifting over the Gamefield..
		public const int GRID_AROUND_RADIUS = 4;

		//USAGE: Gamefield
		public const int GAMEFIELD_ROW_CENTER_INDEX = 4;
		public const int GAMEFIELD_ROWS_COUNT = 8;

		//USAGE: Server data
		public const int SERVER_CELL_WIDTH = 60;
		public const int SERVER_CELL_HEIGHT = 60;
		public const int SERVER_GRID_WIDTH = 18;
		public const int SERVER_GRID_HEIGHT = 32;
		/// <summary>
		/// Equals SERVER_GRID_WIDTH times SERVER_CELL_WIDTH (18 × 60 = 1080), so changing the grid
		/// or cell width means updating this by hand.
		/// </summary>
		public const int SERVER_ARENA_WIDTH = 1080; //SERVER_GRID_WIDTH * SERVER_CELL_WIDTH;
		/// <summary>
		/// Equals SERVER_GRID_HEIGHT times SERVER_CELL_HEIGHT (32 × 60 = 1920), so changing the
		/// grid or cell height means updating this by hand.
		/// </summary>
		public const int SERVER_ARENA_HEIGHT = 1920; //SERVER_GRID_HEIGHT * SERVER_CELL_HEIGHT

		//USAGE: GameData/BuildingCondition
		public const int BUILDING_SIZE_WIDTH = 2;
		public const int BUILDING_SIZE_HEIGHT = 2;
		public const double ISOMETRIC_RANGE_PER_YUNIT = 1000d;

		//USAGE: GameData/KnowledgeCondition
		public const string CONDITION_TYPE_KNOWLEDGE = "KNOWLEDGE";
		public const string CONDITION_TYPE_UNIT = "UNIT";
		public const string CONDITION_TYPE_RECEIPT = "RECEIPT";
		public const string CONDITION_TYPE_BUILDING = "BUILDING";
		public const string CONDITION_TYPE_RESOURCE = "RESOURCE";
		public const string CONDITION_TYPE_EXPRESSION = "EXPRESSION";
		/// <summary>
		/// Keys read from an item's type payload: KnowledgeCondition reads parentId, title, input
		/// and modifiers, BuildingCondition reads buildingType and produceReceipts, and
		/// PropsCondition reads props.
		/// </summary>
		public const string CONDITION_VALUES_KEY_PARENTID = "parentId";
		public const string CONDITION_VALUES_KEY_TITLE = "title";
		public const string CONDITION_VALUES_KEY_INPUT = "input";
		public const string CONDITION_VALUES_KEY_MODIFIERS = "modifiers";
		public const string CONDITION_VALUES_KEY_PROPS = "props";
		public const string CONDITION_VALUES_KEY_NAME = "name";
		public const string CONDITION_VALUES_KEY_HIT_POINTS = "hitPoints";
		public const string CONDITION_VALUES_KEY_PRODUCE_TYPE_ID = "produceTypeId";
		public const string CONDITION_VALUES_KEY_BUILDING_TYPE = "buildingType";
		public const string CONDITION_VALUES_KEY_RESOURCE_TYPE = "resourceType";
		public const string CONDITION_VALUES_KEY_PRODUCE_RECEIPTS = "produceReceipts";
		/// <summary>
		/// Keys inside the props dictionary. PropsCondition.Setup casts both entries to lists.
		/// </summary>
		public const string PROPS_VARS = "vars";
		public const string PROPS_MODS = "mods";
		public const string PROPS_TOKEN_TYPE = "type";
		/// <summary>
		/// MOD.Setup uses the same key text as string literals, so renaming these constants does
		/// not change what it reads.
		/// </summary>
		public const string PROPS_TOKEN_VALUE = "value";
		public const string PROPS_TOKEN_MUL = "mul";
		public const string PROPS_TOKEN_INC = "inc";
		/// <summary>
		/// Names of the child objects that PropsCondition creates to hold its parsed vars and mods.
		/// </summary>
		public const string ROOT_VARS_GAMEOBJECT_NAME = "VARS";
		public const string ROOT_MODS_GAMEOBJECT_NAME = "MODS";
		public const string MODS_DAMAGE_HIT_INTERVAL = "DAMAGE_HIT_INTERVAL";

		//USAGE: In Animation index
		public const int ANIMATION_INDEX_IDLE = 0;
		public const int ANIMATION_INDEX_MOVE = 1;
		public const int ANIMATION_INDEX_ATTACK = 2;

		//USAGE: In Animator name
		public const string ANIMATION_NAME_ATTACK = "attack";

		public static string ARENA_STATUS_NOT_ACTIVE = "NOT_ACTIVE";
		public static string REMOVE_TICKET_STATUS_SUCCESS = "SUCCESS";

		public static int SHADOW_CELLS_RADIUS = 8;

		public static float SHADOW_BUILDINGS_SCALE = 1.6f;

		// Tag для представлений интерфейса, которые идут после IEntityView.
		public const string TAG_DEBUG_VIEW = "DebugView";

		// Отношения отступов к размеру 

		public const float RADIUS_SCALE_COEFF_X = 0.0016666667f;
		public const float RADIUS_SCALE_COEFF_Y = 0.0015333333f;

		public static string OFFER_FRACTION_TIME_TOKEN_CIRCUS = "OfferFractionCircus_LastTime";
		public static string BUY_FRACTION_CIRCUS_TOKEN = "BuyFractionCircus";
		public static string PURCHASE_ITEM_UNLOCK_FRACTION_CIRCUS_ID = "com.dalvotor.royaledev.099";
	}
}
