/// <summary>
/// A camera record with numeric latitud, longitud and distancia, and text velocidad and
/// descripcion.
/// </summary>
[System.Serializable]
public class DataServerExchangeWithDistance
{
	public double latitud;
	public double longitud;
	public double distancia;
	public string velocidad;
	public string descripcion;
}
