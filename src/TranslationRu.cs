/// <summary>
/// Russian counterpart of TranslationEn: its constructor sets the same 28 Translation fields, in
/// the same order, to Russian texts, so whichever object is passed as the Translation decides the
/// language of every string a view reads from it, such as the registration dialog's confirm label.
/// </summary>
public class TranslationRu : Translation {
	public TranslationRu () {
		ARE_YOU_SURE = "Вы уверены, что хотите выйти?";
		BUY_LIFE_NEED_FRUITS = "Чтобы купить жизнь, нужно больше фруктов";
		CHECK_LANG_MENU_NAME = "Язык слов";
		DO_U_ENJOY = "Вам нравится игра?";
		ENTER_THE_WORD = "Введите слово на эту букву";
		FRUITS = "Фрукты";
		GET_ALL_LIFES = "Посмотрите видео и получите все жизни";
		GET_ONE_LIFE = "Одна жизнь за фрукты";
		HAS_LEFT = "вышел из игры";
		HELLO_SCENE_PLAY = "Играть";
		HELLO_SCENE_SIGIN = "Войти";
		HTTP_ERROR_INTERNET_UNAVAILABLE = "Нет подключения к интернету";
		HTTP_ERROR_SERVER_UNREACHABLE = "Сервер недоступен";
		JAM = "Джем";
		JSON_PARSE_ERROR = "Не удалось прочитать ответ сервера";
		LANG_TEXT_EN = "Английский";
		LANG_TEXT_RU = "Русский";
		LIST_ALREADY_JOINED = "Уже в игре";
		LOW_INTERNET = "Медленное интернет-соединение";
		NOT_REALLY = "Не очень";
		NO_LIFES_LEFT = "Жизни закончились";
		OPPONENTS = "Соперники: ";
		PLAY_AGAIN = "Играть снова";
		SHARE = "Поделиться";
		START_TEXT = "Старт";
		UNSUCCESSFUL_RESPONSE = "Сервер отклонил запрос";
		VALIDATE_NAME_LENGTH = "Имя должно содержать не меньше 4 букв";
		YES = "Да";
	}
}
