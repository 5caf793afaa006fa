/*
 * MVC controller for listing, creating, editing, showing and deleting employees. Each action makes
 * its own EmployeeBusinessLayer and hands it the work, so no state is kept between requests. Valid
 * posts that change data redirect to Index, so a browser refresh there does not resend the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BusinessLayer;

namespace MVCDataAccessByLayers.Controllers
{
    public class EmployeeController : Controller
    {
        // GET: Employee
        public ActionResult Index()
        {
            EmployeeBusinessLayer empBal = new EmployeeBusinessLayer();
            // ToList loads every employee into memory before the view renders them.
            List<Employee> empList = empBal.Employees.ToList();

            return View(empList);
        }


        [HttpGet]
        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Create(Employee employee)
        {
            if (ModelState.IsValid)
            {
                EmployeeBusinessLayer empBal = new EmployeeBusinessLayer();
                empBal.AddEmployee(employee);
                return RedirectToAction("Index", "Employee");
            }
            else
            {
                // Binding or validation failed, so nothing is saved and the form is shown again.
                return View();
            }
        }

        [HttpGet]
        public ActionResult Edit(int id)
        {
            EmployeeBusinessLayer empBal = new EmployeeBusinessLayer();
            // Single throws if no employee, or more than one, has this id, so an unknown id fails
            // the request.
            Employee emp = empBal.Employees.Single(e => e.EmployeeID == id);
            return View(emp);
        }

        [HttpPost]
        public ActionResult Edit(Employee employee)
        {
            if (ModelState.IsValid)
            {
                EmployeeBusinessLayer empBal = new EmployeeBusinessLayer();
                empBal.UpdateEmployee(employee);
                return RedirectToAction("Index", "Employee");
            }
            else
            {
                return View();
            }
        }

        /// <summary>
        /// Only a POST that carries a valid anti-forgery token from the rendered form can reach
        /// this action.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            EmployeeBusinessLayer empBal = new EmployeeBusinessLayer();
            empBal.DeleteEmployee(id);
            return RedirectToAction("Index", "Employee");

        }

        public ActionResult Details(int id)
        {
            EmployeeBusinessLayer empBal = new EmployeeBusinessLayer();
            Employee emp = empBal.Employees.Single(e => e.EmployeeID == id);
            return View(emp);
        }
    }
}
