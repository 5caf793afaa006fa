/*
 * Lists every Employee row and deletes the posted ids, each action opening and disposing its own
 * database context; Delete then redirects back to List.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebGridExample.Models;

namespace WebGridExample.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult List()
        {
            using (WebGridDBEntities db = new WebGridDBEntities())
            {
                List<Employee> ls = db.Employee.ToList();

                return View(ls);
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(string[] ids)
        {
            WebGridDBEntities db;
            List<Employee> ls;
            int[] idsResult = null;

            if (ids != null)
            {
                idsResult = new int[ids.Length];
                int index = 0;
                foreach (var id in ids)
                {
                    // A string that fails to parse leaves zero in its slot, so posting "x" and "3"
                    // gives {0, 3}.
                    int.TryParse(id, out idsResult[index++]);
                }
            }

            // A null or empty ids array skips the database and only redirects.
            if (idsResult != null && idsResult.Length > 0)
            {
                using (db = new WebGridDBEntities())
                {
                    // Entity Framework turns Contains into an SQL IN filter; ids with no matching
                    // row are simply absent from the list.
                    ls = db.Employee.Where(x => idsResult.Contains(x.Id)).ToList();
                    foreach (var item in ls)
                    {
                        db.Employee.Remove(item);
                    }

                    db.SaveChanges();
                }
            }

            return RedirectToAction("List");
        }
    }
}
