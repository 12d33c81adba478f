/*
 * Defines a serializable request base that carries client attributes, plus a subclass that adds a
 * payload object of any type.
 */
using System;
using UnityEngine;

// Create a request to send off.

[System.Serializable]
public class JSONRequest
{
  public ClientAttributes attributes;
  public JSONRequest () {}
};

public class GenericRequest : JSONRequest
{
  public object payload;

  public GenericRequest (object payload) : base () {
    this.payload = payload;
  }
};
