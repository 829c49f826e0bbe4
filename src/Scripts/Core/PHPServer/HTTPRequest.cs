/*
 * Sends signed POST requests to the API at urlApi and hands back the response text. Request adds
 * format, method and v to the caller's parameters. It builds a signature string from apiVer, every
 * key=value in sorted key order and secretKey, hashes it with Converter.Md5Sum, and then adds
 * api_id, sig and random, which are not part of the signature. StartRequest posts everything as a
 * form and passes either the body or "ERROR: " plus the error to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Scripts.Core.Common;
using Scripts.Core.Format;
using UnityEngine;

namespace Scripts.Core.PHPServer
{
  public class HTTPRequest : MonoBehaviour
  {
    public static string apiVer = "1";
    public static string version = "1.0";
    public static string format = "JSON";

    public static string urlApi;
    public static string secretKey;

    Dictionary<string, string> parameters;

    public bool Request( string method, Action<string> OnResponse, params string[] prms )
    {
      Dictionary<string, string> dict = new Dictionary<string, string>();
      if ( prms != null )
      {
        // Reads name/value pairs; an odd last element is ignored, and a repeated name keeps its
        // last value. For example, ("id","7","x") gives {id: 7}.
        for ( int i = 0; i < prms.Length / 2; ++i )
        {
          dict[ prms[ i * 2 ] ] = prms[ i * 2 + 1 ];
        }
      }
      return Request( method, dict, OnResponse );
    }

    public bool Request( string method, Dictionary<string, string> params_, Action<string> callbackFunc )
    {
      // Returns false without sending when the URL, key or method is unset.
      if ( string.IsNullOrEmpty( urlApi ) ||
           string.IsNullOrEmpty( secretKey ) ||
           string.IsNullOrEmpty( method ) )
      {
        return false;
      }
      if ( params_ == null )
      {
        params_ = new Dictionary<string, string>();
      }

      // Dictionary.Add throws if the caller already passed format, method or v.
      Dictionary<string, string> newParams = new Dictionary<string, string>( params_ );
      newParams.Add( "format", format );
      newParams.Add( "method", method );
      newParams.Add( "v", version );

      List<string> keys = new List<string>( newParams.Keys );
      keys.Sort();

      // Example: with apiVer "1", method "get" and id=7, the hashed string is
      // "1format=JSONid=7method=getv=1.0" followed by secretKey.
      string str = apiVer;
      foreach ( string key in keys )
      {
        str += key + "=" + newParams[ key ];
      }
      str += secretKey;

      string md5Hash = Converter.Md5Sum( str );

      newParams.Add( "api_id", apiVer );
      newParams.Add( "sig", md5Hash );
      newParams.Add( "random", UnityEngine.Random.Range( 10000, 99999 ).ToString() );

      // The shared field is read by StartRequest. StartCoroutine runs the coroutine up to its
      // first yield at once, so the form is built before another Request overwrites the field.
      this.parameters = newParams;

      this.StartCoroutine( this.StartRequest( callbackFunc ) );
      return true;
    }

    IEnumerator StartRequest( Action<string> callbackFunc )
    {
      WWWForm form = new WWWForm();
      foreach ( KeyValuePair<string, string> kvp in this.parameters )
      {
        form.AddField( kvp.Key, kvp.Value );
      }

      WWW www = new WWW( HTTPRequest.urlApi, form );

      yield return www;

      string answer = string.Empty;
      if ( www.error == null )
      {
        answer = www.text;

        // Drops a leading byte order mark.
        if ( answer.Length > 0 && answer[ 0 ] == 0xFEFF )
        {
          answer = answer.Substring( 1 );
        }
      }
      else
      {
        answer = "ERROR: " + www.error;
      }

      Debug.Log( "HTTP Answer: " + answer );

      if ( callbackFunc != null )
      {
        callbackFunc( answer );
      }
    }
  }
}
