/// <summary>
/// Fills fields inherited from Translation with English texts, 28 of them in the constructor, so
/// code holding a Translation reads its strings by field; RegDialogViewPresenter, for one, puts
/// HELLO_SCENE_PLAY on its confirm button. TranslationRu sets the same fields in the same order, so
/// either can be passed wherever a Translation is expected.
/// </summary>
public class TranslationEn : Translation {
	public TranslationEn () {
		ARE_YOU_SURE = "Are you sure you want to leave?";
		BUY_LIFE_NEED_FRUITS = "You need more fruits to buy a life";
		CHECK_LANG_MENU_NAME = "Language of the words";
		DO_U_ENJOY = "Do you enjoy the game?";
		ENTER_THE_WORD = "Enter a word that begins with this letter";
		FRUITS = "Fruits";
		GET_ALL_LIFES = "Watch a video to get all lives";
		GET_ONE_LIFE = "Get one life for fruits";
		HAS_LEFT = "has left";
		HELLO_SCENE_PLAY = "Play";
		HELLO_SCENE_SIGIN = "Sign in";
		HTTP_ERROR_INTERNET_UNAVAILABLE = "No internet connection";
		HTTP_ERROR_SERVER_UNREACHABLE = "The server is unreachable";
		JAM = "Jam";
		JSON_PARSE_ERROR = "The server's answer could not be read";
		LANG_TEXT_EN = "English";
		LANG_TEXT_RU = "Russian";
		LIST_ALREADY_JOINED = "Already joined";
		LOW_INTERNET = "Slow internet connection";
		NOT_REALLY = "Not really";
		NO_LIFES_LEFT = "No lives left";
		OPPONENTS = "Opponents: ";
		PLAY_AGAIN = "Play again";
		SHARE = "Share";
		START_TEXT = "Start";
		UNSUCCESSFUL_RESPONSE = "The server refused the request";
		VALIDATE_NAME_LENGTH = "The name must have at least 4 letters";
		YES = "Yes";
	}
}
