using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Alarm.Presentation.Properties;

namespace Alarm.Presentation.AlarmServer
{
	/// <summary>
	/// Клиент сервера сообщений будильника (SOAP, document/literal)
	/// </summary>
	[WebServiceBinding(Name = "AlarmServiceSoap", Namespace = "http://tempuri.org/")]
	public class AlarmService : SoapHttpClientProtocol
	{
		public AlarmService()
		{
			Url = Settings.Default.AlarmServiceUrl;
		}

		/// <summary>
		/// Регистрирует пользователя и возвращает его новый номер
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/Register", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int Register()
		{
			return (int)Invoke("Register", new object[0])[0];
		}

		/// <summary>
		/// Возвращает сообщение для пользователя или пустую строку
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/GetMessage", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetMessage(int userId, string language)
		{
			return (string)Invoke("GetMessage", new object[] { userId, language })[0];
		}
	}
}
