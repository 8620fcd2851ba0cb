using System.Collections.Generic;

namespace Alarm.Presentation.Localization
{
	/// <summary>
	/// Слова интерфейса по ключам; <see cref="Current"/> хранит русские
	/// </summary>
	public class WordDictionary : Dictionary<string, string>
	{
		/// <summary>
		/// Словарь текущего языка
		/// </summary>
		public static WordDictionary Current { get; } = new WordDictionary
		{
			["PointToSound"] = "Выберите звук будильника",
			["NeedRegistration"] = "Зарегистрироваться на сервере сообщений будильника?",
			["Registration"] = "Регистрация",
			["SuccedRegistration"] = "Регистрация прошла успешно",
			["CannotConnect"] = "Не удалось подключиться к серверу",
			["AlarmTunedOff"] = "Будильник выключен",
			["Turnoff"] = "Нажмите, чтобы выключить",
			["CantCopyFile"] = "Не удалось скопировать файл",
			["Error"] = "Ошибка",
			["AddFiveMinute"] = "Отложено на пять минут",
			["NightMode"] = "Ночной режим",
			["inaccessibly"] = "Сообщений нет",
			["CantExecute"] = "Не удается показать или открыть сообщение",
		};
	}
}
