/// <summary>
/// One radar camera as the server's JSON lists it, with every field as text.
/// </summary>
[System.Serializable]
public class DataServerExchange
{
	public string latitud;
	public string longitud;
	public string velocidad;
	public string descripcion;
}
