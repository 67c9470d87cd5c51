/*
 * Declares a callback signature that receives a list of AbsenceType objects together with an
 * isArrive flag.
 */
using System.Collections.Generic;
using StaffApp.DataObjects;

namespace StaffApp.TimeBooking.Controller
{
	public delegate void AbsenceTypesReceivedHandler (List<AbsenceType> absenceTypes, bool isArrive);
}
