namespace Sitecore.CymeVex.Hashing
{
  /// <summary>
  /// SHA256 encoder
  /// </summary>
  public interface ISha256Encoder
  {
    /// <summary>
    /// Encode the specified email.
    /// </summary>
    /// <param name="email">The email.</param>
    /// <returns>
    /// Returns the encoded e-mail.
    /// </returns>
    string EncodeEmail(string email);

    /// <summary>
    /// Encode the specified phone number.
    /// </summary>
    /// <param name="phoneNumber">The phone number.</param>
    /// <returns>
    /// Returns the encoded phone number.
    /// </returns>
    string EncodePhoneNumber(string phoneNumber);

    /// <summary>
    /// Encode the specified data.
    /// </summary>
    /// <param name="inputData">The input data.</param>
    /// <returns>
    /// Returns the encoded value.
    /// </returns>
    string Encode(string inputData);
  }
}
