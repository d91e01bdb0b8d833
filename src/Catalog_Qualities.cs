/*
 * Declares Catalog_Qualities, a class with no fields or methods.
 */
using UnityEngine;

public class Catalog_Qualities {

}
