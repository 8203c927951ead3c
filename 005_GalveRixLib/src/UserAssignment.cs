/*
 * Holds group names and user Guids. The Guid constructor starts the list with that one user.
 */
using System;
using System.Collections.Generic;

namespace GalveRixLib
{
    public class UserAssignment
    {

        public List<string> Groups = new List<string>();


        public List<Guid> Users = new List<Guid>();

        public UserAssignment()
        {
            Groups = new List<string>();
            Users = new List<Guid>();
        }

        public UserAssignment(Guid id) : this()
        {
            Users.Add(id);
        }
    }
}
